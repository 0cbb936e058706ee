/*
 * Counts artifacts the player can currently afford to buy or upgrade, and shows that number on a
 * badge. A positive m_iArtifactID makes it count only that artifact, as 0 or 1. Otherwise
 * m_iTabIndex picks either every open tab (when negative) or a single tab. Nothing is counted
 * until the stage reaches artifactOpenStage, and tabs beyond the one opened by the player level
 * are excluded. Money, artifact buy and level-up, player level and stage events all trigger a
 * recount.
 */
using System.Collections.Generic;
using UnityEngine;
using ObvaTro;
using ObvaTro.ObservableType;
using System.Linq;

namespace FenbeTia
{
	public class UIIndicatorArtifact : UIBaseIndicator
	{
		/// <summary>
		/// Default -1 counts every open tab; this is ignored when the artifact ID is positive.
		/// </summary>
		[SerializeField] private int		m_iTabIndex 		= -1;
		[SerializeField] private int		m_iArtifactID		= -1;

		/// <summary>
		/// Once this reaches the artifact open stage, OnCurrentStage stops updating it, because
		/// ApplyCount only compares it against that gate.
		/// </summary>
		private int m_iStageNo;
		private int m_iPlayerLevel;

		public void SetArtifact(int argArtifactID)
		{
			m_iArtifactID = argArtifactID;
			ApplyCount();
		}

		/// <summary>
		/// Skipped while the object is inactive, so the badge keeps its last count until OnEnable
		/// recounts.
		/// </summary>
		private void ApplyCount()
		{
			if (this.gameObject.activeInHierarchy == false)
				return;

			int count = 0;
			// 유물상자가 열렸는가?
			if (m_iStageNo >= NCastleSettings.data.artifactOpenStage)
			{
				// 유물 자신을 대상으로 할 경우
				if (m_iArtifactID > 0)
				{
					// For example, with tab 2 open, an artifact on tab 3 counts as 0 even if it is
					// affordable.
					int openTabNo = NCastleSettings.data.GetUserArtifactOpenTab(m_iPlayerLevel);
					NArtifact table = NArtifact.GetTableData(m_iArtifactID);
					if (table != null && table.tabNo <= openTabNo && IsCountable(table))
						count = 1;
				}
				else
				{
					IEnumerable<NArtifact> enumerable = null;
					if (m_iTabIndex < 0)	// 탭 전체
					{
						int openTabNo = NCastleSettings.data.GetUserArtifactOpenTab(m_iPlayerLevel);
						enumerable = NArtifact.Table.Values.Where((NArtifact x) => {return x.tabNo <= openTabNo;});
					}
					else					// 특정 탭 하나
					{
						int openTabNo = NCastleSettings.data.GetUserArtifactOpenTab(m_iPlayerLevel);
						// A tab beyond the open one leaves the enumerable null, so the count stays
						// 0.
						if (m_iTabIndex <= openTabNo)
						{
							enumerable = NArtifact.Table.Values.Where((NArtifact x) => {return x.tabNo == m_iTabIndex;});
						}
					}
					
					if (enumerable != null)
					{
						var iter = enumerable.GetEnumerator();
						while (iter.MoveNext())
						{
							if (IsCountable(iter.Current) == true)
								++count;
						}
					}
				}
			}

			UpdateCount(count);
		}

		/// <summary>
		/// An artifact not yet bought, or at level below 1, counts when its buy price is
		/// affordable. A bought artifact counts only below max level, and only when every entry of
		/// its upgrade price for the current level is affordable. A null price list or max level
		/// gives false.
		/// </summary>
		private bool IsCountable(NArtifact argArtifactData)
		{
			if (argArtifactData == null)
				return false;

			UserArtifact userArtifact = NSkillManager.GetUserArtifact(argArtifactData.Id, false);
			// 미구매는 구매비만 체크
			if (userArtifact == null || userArtifact.level < 1)
			{
				if (NUserManager.HasEnoughMoney(argArtifactData.buyPrice))
					return true;
			}
			// 구매의 경우는 강화비용 체크
			else
			{
				if (userArtifact.level < argArtifactData.maxLevel)
				{
					List<CurrencyAmount> requiredAmount = argArtifactData.GetUpgradePrices(userArtifact.level);
					if (requiredAmount != null)
					{
						bool enoughMoney = true;
						var iter = requiredAmount.GetEnumerator();
						while (iter.MoveNext())
						{
							if (NUserManager.HasEnoughMoney(iter.Current))
								continue;

							enoughMoney = false;
							break;
						}
						if (enoughMoney == true)
							return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Recounts only when the changed artifact falls under this badge's mode: the same
		/// artifact, any artifact in the all-tabs mode, or an artifact on the chosen tab.
		/// </summary>
		private void OnChangedArtifact(UserArtifact argUserArtifact)
		{
			if (argUserArtifact == null)
				return;

			bool update = false;
			// 이 유물을 대상으로 카운팅한다면 => 갱신요청!
			if (m_iArtifactID > 0)
			{
				if (argUserArtifact.artifactID == m_iArtifactID)
					update = true;
			}
			// 그렇지 않다면 탭 카운팅
			else
			{
				// 탭이 지정되지 않았다면 => 갱신요청!
				if (m_iTabIndex < 0)
				{
					update = true;
				}
				// 탭이 지정된 경우 해당 탭의 유물이면 갱신요청!
				else
				{
					NArtifact table = NArtifact.GetTableData(argUserArtifact.artifactID);
					if (table != null && table.tabNo == m_iTabIndex)
						update = true;
				}
			}

			if (update == true)
				ApplyCount();
		}

		private void OnPlayerLevel(ObEncInt argPlayerLevel)
		{
			m_iPlayerLevel = argPlayerLevel;
			ApplyCount();
		}

		/// <summary>
		/// Only stages below the open stage are recorded; beyond that, further progress cannot
		/// change the result.
		/// </summary>
		private void OnCurrentStage(ObEncInt argStageNo)
		{
			if (m_iStageNo < NCastleSettings.data.artifactOpenStage)
			{
				m_iStageNo = (int)argStageNo;
				ApplyCount();
			}
		}

		private void OnMoneyChanged(CURRENCY argCurrency, double argAmount, string argLog)
		{
			ApplyCount();
		}

		private void OnUserArtifactLevelUp(UserArtifact argUserArtifact)
		{
			OnChangedArtifact(argUserArtifact);
		}

		private void OnUserArtifactBuy(UserArtifact argUserArtifact)
		{
			OnChangedArtifact(argUserArtifact);
		}

		private void OnEnable()
		{
			if (NUserManager.isInitialized.value == true)
			{
				ApplyCount();
			}
		}

		private void OnDestroy()
		{
			UserArtifact.onLevelUp.Delete(OnUserArtifactLevelUp);
			UserArtifact.onBuy.Delete(OnUserArtifactBuy);
			NUserManager.onMoneyChanged.Delete(OnMoneyChanged);
			NUserManager.currentStage.DelObserver(OnCurrentStage);
			NUserManager.playerLevel .DelObserver(OnPlayerLevel);
		}

		private void Start()
		{
			UserArtifact.onLevelUp.Add(OnUserArtifactLevelUp);
			UserArtifact.onBuy.Add(OnUserArtifactBuy);
			NUserManager.onMoneyChanged.Add(OnMoneyChanged);

			// Seeded directly because the stage observer is added with false; the player-level
			// observer is added with true.
			m_iStageNo = NUserManager.currentStage;
			NUserManager.currentStage.AddObserver(OnCurrentStage, false);
			NUserManager.playerLevel.AddObserver(OnPlayerLevel, true);
		}
	}
}
