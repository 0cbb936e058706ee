/*
 * Shows a badge count for the inventory: the number of new items plus at most one extra. The extra
 * is for a free chest once the stage has opened the inventory; failing that, it is for one fixed
 * shop entry being purchasable now. Observers keep the new-item count, free-chest flag and open
 * flag current, and each change triggers a recount.
 */
using System.Collections.Generic;
using UnityEngine;
using ObvaTro;
using ObvaTro.ObservableType;

namespace FenbeTia
{
	public class UIIndicatorInven : UIBaseIndicator
	{
		int m_iNewItemCount = 0;
		bool m_bFreeChest = false;
		/// <summary>
		/// Set from the current stage compared with inventoryOpenStage.
		/// </summary>
		bool m_bPlayerLevelOpen = false;

		/// <summary>
		/// Does nothing while the object is inactive; OnEnable recounts once the user is
		/// initialized.
		/// </summary>
		private void ApplyCount()
		{
			if(this.gameObject.activeInHierarchy == false)
				return;

			int count = m_iNewItemCount;

			// The shop check runs only when the free-chest condition fails, so the extra adds at
			// most 1. For example, 3 new items with an open inventory and a free chest give 4.
			if(m_bPlayerLevelOpen && m_bFreeChest)
			{
				count = count + 1;
			}
			else if(NShopManager.IsPurchasableNow(NShopData.GetTableData(99001001)))
			{
                count = count + 1;
			}

			UpdateCount(count);
		}

		private void OnItemChest(ObEncInt argAmount)
		{
			ApplyCount();
		}

		/// <summary>
		/// A null list resets the new-item count to 0.
		/// </summary>
		private void OnNewItem(List<string> argNewItems)
		{
			if(argNewItems != null)
			{
				m_iNewItemCount = argNewItems.Count;
			}
			else
			{
				m_iNewItemCount = 0;
			}

			ApplyCount();
		}

		private void OnFreeItemChest(ObEncInt argFreeItemChest)
		{
			m_bFreeChest = (int)argFreeItemChest > 0;
			ApplyCount();
		}

		private void OnStageProgress(ObEncInt argCurrentStage)
		{
			m_bPlayerLevelOpen = ((int)argCurrentStage >= NCastleSettings.data.inventoryOpenStage);
			ApplyCount();
		}

		/// <summary>
		/// On successful initialization, reads the free-chest and stage state directly, then
		/// recounts.
		/// </summary>
		private void OnUserInitialize(bool argSuccess)
		{
			if(argSuccess)
			{
				m_bFreeChest = ((int)NShopManager.freeItemChest) > 0;
				OnStageProgress(NUserManager.currentStage);
				ApplyCount();
			}
		}

		private void OnEnable()
		{
			if(NUserManager.isInitialized.value)
			{
				ApplyCount();
			}
		}

		private void OnDestroy()
		{
			UIInventory.onNewItem.Delete(OnNewItem);
			NUserManager.currentStage.  DelObserver(OnStageProgress);
			NUserManager.userItemChest. DelObserver(OnItemChest);
			NShopManager.freeItemChest. DelObserver(OnFreeItemChest);
			NUserManager.isInitialized. DelObserver(OnUserInitialize);
		}

		private void Start()
		{
			UIInventory.onNewItem.Add(OnNewItem);

			NUserManager.currentStage.  AddObserver(OnStageProgress);
			NUserManager.userItemChest. AddObserver(OnItemChest);
			NShopManager.freeItemChest. AddObserver(OnFreeItemChest);
			NUserManager.isInitialized. AddObserver(OnUserInitialize, true);
		}
	}
}
