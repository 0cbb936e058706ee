/*
 * Hero deck button that locks itself below the castle level given by GetHeroOpenLevel(1), and when
 * clicked selects a hero deck slot and opens the hero list on it. Start reads the open level
 * before observing castle level, so every callback compares against it; with an open level of 5,
 * castle level 4 is locked and 5 is open.
 */
using ObvaTro;
using ObvaTro.ObservableType;
using UnityEngine;
using UnityEngine.UI;

namespace FenbeTia
{
	public class UIButtonHero : MonoBehaviour
	{
		[SerializeField] private GameObject	m_objLock;
		[SerializeField] private Text		m_txtLock;
		[SerializeField] private Button		m_btnHero;
		[SerializeField] private GameObject	m_objOpen;

		private int	m_iOpenLevel;

		public void OnClick()
		{
			int idxEmpty = NHeroManager.GetUserDeckEmptyIndex( DECK_TYPE.HERO );
			// A negative index means no empty slot: the selected slot is reused if it belongs to
			// the hero deck, otherwise slot 0 is used.
			if( idxEmpty < 0 ) {
				if( UIUnitSlotItem.selectedSlotInfo.deckType == DECK_TYPE.HERO ) {
					idxEmpty = UIUnitSlotItem.selectedSlotInfo.slotIndex;
				} else {
					idxEmpty = 0;
				}
			}
			
			UIUnitSlotItem.selectedSlot.value = new SlotInfo( idxEmpty, DECK_TYPE.HERO );

			UIHeroList.RequestOpen( UIUnitSlotItem.selectedSlotInfo );
		}

		private void OnCastleLevel( ObEncInt argCastleLevel )
		{
			int level = argCastleLevel;
			bool isLocked = level < m_iOpenLevel;

			m_objLock.SafeSetActive( isLocked );
			m_objOpen.SafeSetActive( !isLocked );

			if( m_btnHero != null ) {
				m_btnHero.interactable = !isLocked;
			}
		}

		private void OnDestroy()
		{
			NUserManager.castleLevel.DelObserver( OnCastleLevel );
		}

		private void Start()
		{
			m_iOpenLevel = NCastleSettings.data.GetHeroOpenLevel( 1 );

			if( m_txtLock != null ) {
				m_txtLock.SetCastleLevelText( m_iOpenLevel );
			}

			NUserManager.castleLevel.AddObserver( OnCastleLevel, true );
		}
	}
}
