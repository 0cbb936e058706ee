/*
 * Locks or unlocks the captain deck button by comparing the observed castle level with the captain
 * open level read in Start. On click it picks a captain slot, stores it as the selected slot and
 * opens the hero list.
 */
using ObvaTro;
using ObvaTro.EncryptType;
using ObvaTro.ObservableType;
using UnityEngine;
using UnityEngine.UI;

namespace FenbeTia
{
	/// <summary>
	/// 영웅탭의 선장탭에서 버튼 오브젝트
	/// </summary>
	public class UIButtonCaptain : MonoBehaviour
	{
		/// <summary>
		/// 잠금정보
		/// </summary>
		[SerializeField] private GameObject m_objLock;
		[SerializeField] private Text      m_txtLock;
		[SerializeField] private Button    m_btnCaptain;
	
		/// <summary>
		/// 오픈정보
		/// </summary>
		[SerializeField] private GameObject m_objOpen;

		/// <summary>
		/// 선장 덱이 오픈되는 레벨 기준
		/// </summary>
		private int m_iOpenLevel = 0;

		/// <summary>
		/// 버튼 클릭시 호출
		/// </summary>
		public void OnClick()
		{
			// 빈 슬롯이 없다면 알아서... 해줘....
			int slotIndex = NHeroManager.GetUserDeckEmptyIndex(DECK_TYPE.CAPTAIN);
			// With no empty captain slot, the selected slot is reused if it already belongs to the
			// captain deck; otherwise slot 0 is used. For example, a selected hero slot 2 gives
			// captain slot 0.
			if(slotIndex < 0)
			{
				if(UIUnitSlotItem.selectedSlotInfo.deckType == DECK_TYPE.CAPTAIN)
				{
					slotIndex = UIUnitSlotItem.selectedSlotInfo.slotIndex;
				}
				else
				{
					slotIndex = 0;
				}
			}

			UIUnitSlotItem.selectedSlot.value = new SlotInfo(slotIndex, DECK_TYPE.CAPTAIN);
			UIHeroList.RequestOpen(UIUnitSlotItem.selectedSlotInfo);
		}

		private void OnCastleLevel(ObEncInt argCastleLevel)
		{
			int castleLevel = argCastleLevel;

			// For example, with open level 5 and castle level 4, the lock object shows, the open
			// object hides and the button cannot be pressed.
			bool bLocked = (castleLevel < m_iOpenLevel);
			
			m_objLock.SafeSetActive(bLocked);
			m_objOpen.SafeSetActive(!bLocked);

			if(m_btnCaptain != null)
				m_btnCaptain.interactable = !bLocked;
		}

		private void OnDestroy()
		{
			NUserManager.castleLevel.DelObserver(OnCastleLevel);
		}

		private void Start()
		{
			// The open level is read once. It must be set before the observer is added, because
			// OnCastleLevel compares against it.
			m_iOpenLevel = NCastleSettings.data.GetCaptainOpenLevel(1);
			
			if(m_txtLock != null)
			{
				m_txtLock.SetCastleLevelText(m_iOpenLevel);
			}

			NUserManager.castleLevel.AddObserver(OnCastleLevel, true);
		}
	}
}
