using UnityEngine;
using ObvaTro;
using static ObvaTro.EventEx;
using ObvaTro.ObservableType;

namespace FenbeTia
{
	/// <summary>
	/// Map marker for one deck slot. It shows whether the slot is unlocked and whether it holds a
	/// unit.
	/// </summary>
	public class NMapSlotArea : CachedMonoBehaviour
	{
		[SerializeField] private GameObject m_objPlane = null;
		[SerializeField] private Animator m_animator = null;
		[SerializeField] private GameObject m_objEmpty = null;

		private SlotInfo m_slotInfo = SlotInfo.Empty; // 정보고정값.

		/// <summary>
		/// 초기화
		/// </summary>
		/// <param name="argSlot">Argument slot.</param>
		public void Initialize (SlotInfo argSlot)
		{
			// The same slot again is ignored, so the slot-count observer is not added twice.
			if (m_slotInfo == argSlot)
				return;

			// 덱 변경이 무조건 되느 애라.. 방어코드 ㅠ_ㅠ
			if (m_slotInfo.deckType != argSlot.deckType)
			{
				// When the deck type changes, the old type's slot-count observer is dropped before
				// the new one is added.
				ClearSlotInfo ();
			}

			m_slotInfo = argSlot;

			/// 유닛슬롯 갯수 변경시 이벤트
			if (m_slotInfo.deckType != DECK_TYPE.NONE)
				NUserManager.GetSlotCount (m_slotInfo.deckType, false).AddObserver (this.OnUnitSlotCount, true);

			// Sets the empty marker from the current deck straight away instead of waiting for the
			// next change.
			OnDeckChanged (NHeroManager.GetUserDeck (m_slotInfo.deckType));
		}

		/// <summary>
		/// 슬롯인포를 비운다.
		/// </summary>
		private void ClearSlotInfo ()
		{
			if (m_slotInfo.deckType != DECK_TYPE.NONE)
				NUserManager.GetSlotCount (m_slotInfo.deckType, false).DelObserver (this.OnUnitSlotCount);

			m_slotInfo = SlotInfo.Empty;
		}

		/// <summary>
		/// 유닛 슬롯 갯수 변화시 이벤트
		/// </summary>
		/// <param name="argSlotCount">Argument slot count.</param>
		private void OnUnitSlotCount (ObEncInt argSlotCount)
		{
			int iSlotCount = argSlotCount;
			// The plane shows only for indices below the unlocked count. A count of 3 shows slots
			// 0 to 2.
			bool isActive = m_slotInfo.slotIndex < iSlotCount;
			m_objPlane.SafeSetActive (isActive);
		}

		#region ----- UIUnitSlotItem.selectedSlot -----

		private static readonly int ANI_SELECTED = Animator.StringToHash ("SELECTED");

		/// <summary>
		/// 선택된 슬롯 바뀌면 발동되는 이벤트
		/// </summary>
		/// <param name="argSlot">Argument slot.</param>
		private void OnSelectedSlot (SlotInfo argSlot)
		{
			bool bSelected = m_slotInfo == argSlot;
			if (m_animator != null)
			{
				m_animator.SetBool (ANI_SELECTED, bSelected);
			}
		}
		#endregion

		#region ----- NGameController.onGameState -----

		/// <summary>
		/// 게임상태가 변경되면 발동이벤트
		/// </summary>
		/// <param name="argGameState">Argument game state.</param>
		private void OnGameState (GameState argGameState)
		{
			// Hidden while a battle runs and shown again on BattleReady. Other states leave
			// visibility as it is.
			if (argGameState == GameState.BattleStarted)
			{
				gameObject.SetActive (false);
			}
			else
			{
				if (argGameState == GameState.BattleReady)
				{
					gameObject.SetActive (true);
				}
			}
		}
		#endregion

		#region ----- UserDeck.onChanged -----

		/// <summary>
		/// 덱정보가 바뀌면 발동되는 이벤트
		/// </summary>
		/// <param name="argDeck">Argument deck.</param>
		private void OnDeckChanged (UserDeck argDeck)
		{
			// Only the selected deck of this slot's type drives the marker.
			if (argDeck == null || // 널조건
				argDeck.type != m_slotInfo.deckType || // 타입이 다르거나
				argDeck.IsSelectedDeck () == false) // 선택한 덱이 아니거나
				return;

			int unitIdentity = argDeck.GetMember (m_slotInfo.slotIndex);
			// A member id of zero or less means the slot holds no unit.
			m_objEmpty.SafeSetActive (unitIdentity <= 0);
		}

		#endregion

		#region ----- MonoBehaviour -----
		private void OnDestroy ()
		{
			ClearSlotInfo ();
			UIUnitSlotItem.selectedSlot.DelObserver (OnSelectedSlot);
			NGameController.onGameState.Delete (OnGameState);
			UserDeck.onChanged.Delete (OnDeckChanged);
		}

		void Start ()
		{
			UIUnitSlotItem.selectedSlot.AddObserver (OnSelectedSlot, true);
			NGameController.onGameState.Add (OnGameState);
			UserDeck.onChanged.Add (OnDeckChanged);
		}
		#endregion
	}
}
