/*
 * Marks one deck slot on the map. Initialize must run first to fix the deck type and slot index.
 * SetDeck then binds a deck and shows the plane only when the slot exists in that deck and lies
 * below the maximum count. Deck, purchase, conquest and game-state events, subscribed in Awake and
 * removed in OnDestroy, keep the empty and no-more-units markers current. The object is hidden
 * when a battle starts and shown again when a battle is ready.
 */
using UnityEngine;
using ObvaTro;
using static ObvaTro.EventEx;

namespace FenbeTia
{
	public class NMapSlotAreaDeck : CachedMonoBehaviour
	{
		[SerializeField] private GameObject m_objPlane = null;
		[SerializeField] private GameObject m_objEmpty = null;
		[SerializeField] private GameObject m_objNoMoreUnits = null;

		private UserDeck m_deckSave = null;
		private int m_iUnitTypeCount = 0;

		private DECK_TYPE m_eDeckType = DECK_TYPE.NONE;
		private int m_iSlotIndex = -1;


		public void Initialize (DECK_TYPE argDeckType, int argSlotIndex)
		{
			m_eDeckType = argDeckType;
			m_iSlotIndex = argSlotIndex;

			m_deckSave = null;
		}

		public void SetDeck (UserDeck argDeck, int argMaxCount)
		{
			m_deckSave = argDeck;

			bool bActive = false;
			// With a maximum count of 3, slot index 3 keeps the plane hidden even if the deck
			// holds more members.
			if (m_deckSave != null && m_iSlotIndex >= 0 && m_iSlotIndex < m_deckSave.members.Length)
			{
				if (m_iSlotIndex < argMaxCount)
				{
					bActive = true;
					// This refreshes the owned unit count and then the markers for the newly bound
					// deck.
					OnBuyUnit (null); // 구매함수를 호출한

				}
			}


			m_objPlane.SafeSetActive (bActive);
		}

		private void ClearDeck ()
		{
			m_deckSave = null;

		}

		#region ----- onGameState -----
		private void OnGameState (GameState argGameState)
		{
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

		private void OnDeckChanged (UserDeck argDeck)
		{
			// Only the deck bound by SetDeck is handled, so changes to other decks are ignored.
			if (argDeck == null || argDeck != m_deckSave)
				return;

			int unitIdentity = argDeck.GetMember (m_iSlotIndex);

			bool bEmpty = false;
			bool bNoMore = false;
			// An empty slot shows the empty marker while the player owns more units of this type
			// than the slot index, and otherwise shows no-more-units. Owning 2 units, empty slot 1
			// shows empty and empty slot 2 shows no-more-units.
			if (unitIdentity <= 0)
			{
				if (m_iUnitTypeCount > m_iSlotIndex)
 				{
					bEmpty = true;
				}
				else
				{
					bNoMore = true;
				}
			}
			m_objEmpty.SafeSetActive (bEmpty);
			m_objNoMoreUnits.SafeSetActive (bNoMore);
		}

		#endregion

		#region ----- NConquestManager.onReadyBattleUnit -----
		private void OnConquestReadyBattle (UserDeck argDeckHeroes, UserDeck argDeckCaptain)
		{
			// Rebinds to the conquest deck for this slot's deck type, and the maximum unit count
			// is truncated to an int.
			SetDeck (NConquestManager.GetConquestDeck (m_eDeckType), (int)NConquestUnitData.GetMaxUnitCount (m_eDeckType));
		}
		#endregion

		private void OnBuyUnit (UserUnit argUserUnit)
		{
			m_iUnitTypeCount = NHeroManager.GetUserUnitCount (m_eDeckType);
			OnDeckChanged (m_deckSave);
		}


		#region ----- MonoBehaviour -----
		private void OnDestroy ()
		{
			// 초기화
			ClearDeck ();

			UserDeck.onChanged.Delete (OnDeckChanged);
			NHeroManager.onBuyUnit.Delete (OnBuyUnit);
			NConquestManager.onReadyBattleUnit.Delete (OnConquestReadyBattle);
			NGameController.onGameState.Delete (OnGameState);
		}

		private void Awake ()
		{
			UserDeck.onChanged.Add (OnDeckChanged);
			NHeroManager.onBuyUnit.Add (OnBuyUnit);
			NConquestManager.onReadyBattleUnit.Add (OnConquestReadyBattle);
			NGameController.onGameState.Add (OnGameState);

			// The current game state is applied at once, so a marker created during a battle
			// starts hidden.
			OnGameState (NGameController.GameState);
		}
		#endregion
	}
}
