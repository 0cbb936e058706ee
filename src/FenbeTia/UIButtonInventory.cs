/*
 * Inventory button that unlocks at the configured stage but also stays open whenever the user owns
 * any equipment item or has a positive item chest count. Equipment buy and sell events recount the
 * owned items and the chest value is observed. Each of these re-evaluates the lock once
 * initialization has finished.
 */
using ObvaTro;
using ObvaTro.ObservableType;

namespace FenbeTia
{
	public class UIButtonInventory : UIButtonOpenLevel
	{
		private int m_iUserEquipItemCount;

		private int m_iItemChest;

		protected override void InitCondition()
		{
			m_lstConditions.Add( new OpenCondition( CONDITION_TYPE.STAGE_PROGRESS, NCastleSettings.data.inventoryOpenStage ) );

			NUserManager.userItemChest.AddObserver( OnUserItemChest, true );
			
			NItemManager.onEquipItemBuy.Add( OnEquipItemBuy );
			NItemManager.onEquipItemSell.Add( OnEquipItemSell );

			// Runs before base.InitCondition sets m_bInitialized, so it only stores the count
			// here; the base call then applies the first lock state.
			UpdateUserEquipItemCount();

			base.InitCondition();
		}

		protected override bool UpdateCondition()
		{
			if( m_iUserEquipItemCount > 0 ) {
				return true;
			}

			if( m_iItemChest > 0 ) {
				return true;
			}

			return base.UpdateCondition();
		}

		private void UpdateUserEquipItemCount()
		{
			m_iUserEquipItemCount = NItemManager.userEquipItems.Count;

			if( m_bInitialized == true ) {
				SetOpen( UpdateCondition() );
			}
		}

		public void OnClick()
		{
			UIInventory.RequestOpen( null );
		}

		private void OnUserItemChest( ObEncInt argItemChest )
		{
			m_iItemChest = argItemChest;

			if( m_bInitialized == true ) {
				SetOpen( UpdateCondition() );
			}
		}

		private void OnEquipItemBuy( UserEquipItem argEquipItem )
		{
			UpdateUserEquipItemCount();
		}

		private void OnEquipItemSell( string argUniqueID )
		{
			UpdateUserEquipItemCount();
		}

		protected override void OnDestroy()
		{
			NUserManager.userItemChest.DelObserver( OnUserItemChest );
			NItemManager.onEquipItemBuy.Delete( OnEquipItemBuy );
			NItemManager.onEquipItemSell.Delete( OnEquipItemSell );

			base.OnDestroy();
		}
	}
}
