/*
 * Shows a 0 or 1 raid badge. It is 1 only when the stage has reached raidOpenStage, the player
 * holds at least one raid key, and some raid can still be entered. Stage, key and raid-record
 * changes each trigger a recount.
 */
using UnityEngine;
using ObvaTro;
using ObvaTro.ObservableType;

namespace FenbeTia
{
	public class UIIndicatorRaid : UIBaseIndicator
	{
		private int m_iRaidKey = 0;
		private int m_iStageProgress = 0;

		/// <summary>
		/// Skipped while inactive; OnEnable recounts once the user is initialized.
		/// </summary>
		private void ApplyCount()
		{
			if(this.gameObject.activeInHierarchy == false)
				return;

			int count = 0;

			// 레이드상자 열렸고, 수행 가능하면 카운팅
			if(m_iStageProgress >= NCastleSettings.data.raidOpenStage && m_iRaidKey > 0)
			{
				// Stops at the first raid that qualifies, since the badge never exceeds 1.
				var iter = NRaidData.Table.Values.GetEnumerator();
				while(iter.MoveNext() == true)
				{
					if(iter.Current == null) continue;

					int iRaidKey = iter.Current.Id;
					UserRaidRecord raidRecord = NRaidManager.GetRaidRecord(iRaidKey);
					if(raidRecord != null)
					{
						// A raid that has a record qualifies while its entry count is below
						// maxEntryCount. For example, 2 entries against a maximum of 3 qualifies.
						if(raidRecord.entryCount < iter.Current.maxEntryCount)
						{
							count = 1;
							break;
						}
					}
					else
					{
						// A raid with no record qualifies only if NRaidManager reports it open.
						if(NRaidManager.IsOpenRaid(iRaidKey))
						{
							count = 1;
							break;
						}
					}
				}
			}

			UpdateCount(count);
		}
		
	
		private void OnRaidKey(ObEncInt argAmount)
		{
			m_iRaidKey = (int)argAmount;
			ApplyCount();
		}


		private void OnRaidRecord(UserRaidRecord raidRecord)
		{
			ApplyCount();
		}

		private void OnUserStageProgress(ObEncInt argStageProgress)
		{
			m_iStageProgress = (int)argStageProgress;
			ApplyCount();
		}


		private void OnEnable()
		{
			if(NUserManager.isInitialized.value == true)
			{
				ApplyCount();
			}
		}

		private void OnDestroy()
		{
			NUserManager.currentStage.DelObserver(OnUserStageProgress);
			NUserManager.userRaidKey.DelObserver(OnRaidKey);
			UserRaidRecord.onRaidRecord.Delete(OnRaidRecord);
		}

		/// <summary>
		/// Both observers are added with true, unlike the raid-record event, which only fires on
		/// later changes.
		/// </summary>
		private void Start()
		{
			NUserManager.currentStage.AddObserver(OnUserStageProgress, true);
			NUserManager.userRaidKey.AddObserver(OnRaidKey, true);
			UserRaidRecord.onRaidRecord.Add(OnRaidRecord);
		}

	}
}
