/*
 * Popup showing the details of one conquest entry, keyed by an int ID. Open runs Initialize, which
 * looks up the table row, creates a fresh icon, fills in the description and battle level, and
 * hands the current user level to SetUpgrade; if the row is missing, the popup does not open.
 * SetUpgrade is the shared refresher: it runs on open and again whenever a level-up event for the
 * same ID arrives. Start subscribes to level-up and stage start/exit events and hides the popup,
 * and OnDestroy removes those same three subscriptions. Starting a stage closes the popup
 * silently; exiting a conquest stage reopens it if the user owns that conquest at level above
 * zero.
 */
using ObvaTro;
using UnityEngine;
using UnityEngine.UI;

namespace FenbeTia
{
	public class UIConquestMapDetail : UIPopupGlobal<UIConquestMapDetail, int>
	{
		/// <summary>
		/// Suffix appended to the name for levels above 1. It receives the level minus one, so
		/// level 3 formats with 2. An empty string turns the suffix off.
		/// </summary>
		[SerializeField] string m_szUpgradeFormat = string.Empty;

		[SerializeField] RectTransform	m_tfIconRoot = null;
		[SerializeField] Text			m_txtName = null;
		[SerializeField] Text			m_txtDescription = null;

		[SerializeField] UICurrencyAmount	m_uiBattleLevel = null;
		[SerializeField] UICurrencyAmount	m_uiIncome = null;
		[SerializeField] UICurrencyAmount	m_uiInterval = null;
		[SerializeField] UICurrencyAmount	m_uiLvUpPrice = null;
		[SerializeField] UICurrencyAmount	m_uiLvUpGem = null;

		[SerializeField] GameObject	m_objMaxUpgrade = null;

		[SerializeField] GameObject[]	m_objOwned = null;
		[SerializeField] GameObject[]	m_objUnOwned = null;
		[SerializeField] GameObject		m_objUpgradeEffect = null;

		/// <summary>
		/// Set from the table row; used by the enter and upgrade requests and to filter level-up
		/// events down to this entry.
		/// </summary>
		int m_iConquestID;
		UIConquestMapItem m_uiIcon;

		bool Initialize(int argConquestID)
		{
			NConquestData table = NConquestData.GetTableData(argConquestID);
			if(table == null) return false;

			m_iConquestID = table.Id;
			m_uiIcon = CreateIcon(NResourceManager.Load<UIConquestMapItem>(ResourceCategoryType.IconMap, table.iconPath));
			if(m_uiIcon != null)
			{
				// The detail icon always passes battle level 0, which hides its level text and its
				// indicator.
				m_uiIcon.SetBattleLevel(0);
			}
			if(m_txtDescription != null) m_txtDescription.SetLocalizedTextFormat(table.rewardType.GetName(), "[{0}] 재화를 생산합니다.");
			if(m_uiBattleLevel != null) m_uiBattleLevel.SetAmount((double)table.battleLevel);

			// Users with no conquest record are treated as level 0, which SetUpgrade renders as
			// unowned.
			int iUpgrade = 0;
			UserConquest userConquest = NConquestManager.GetUserConquest(m_iConquestID);
			if(userConquest != null) iUpgrade = userConquest.level;

			SetUpgrade(table, iUpgrade);

			m_objUpgradeEffect.SafeSetActive(false);
			return true;
		}

		UIConquestMapItem CreateIcon(UIConquestMapItem argPrefab)
		{
			if(m_tfIconRoot == null) return null;

			// Old children are destroyed before the prefab is checked, so a null prefab leaves the
			// root empty and the icon null.
			m_tfIconRoot.DestroyChildren();

			if(argPrefab == null) return null;

			return Instantiate<UIConquestMapItem>(argPrefab, m_tfIconRoot);
		}

		void SetUpgrade(NConquestData argData, int argUpgrade)
		{
			if(m_uiIcon != null) m_uiIcon.SetUpgrade(argUpgrade);
			if(argData == null) return;

			// Level 0 means not owned. The owned and unowned object groups are always toggled
			// opposite to each other.
			bool isOwned = argUpgrade > 0;

			m_objOwned.SetActiveAll(isOwned);
			m_objUnOwned.SetActiveAll(!isOwned);	

			if (m_txtName != null)
            {
				if (!string.IsNullOrEmpty(m_szUpgradeFormat) && argUpgrade > 1)
                {
					m_txtName.SetLocalizedTextFormat(argData.name, "{0} " + string.Format(m_szUpgradeFormat, argUpgrade - 1));
				}
				else
                {
					m_txtName.SetLocalizedText(argData.name);
                }				
			}

			if(m_uiIncome != null)
			{
				// Income uses at least level 1, so unowned entries preview the first level's
				// yield. Gold is truncated to a whole number, so 12.7 shows as 12.
				float fAmount = (float)argData.GetRewardAmount(Mathf.Max(1, argUpgrade));
				if(argData.rewardType == CURRENCY.GOLD) fAmount = (int)fAmount;
				m_uiIncome.SetAmount(argData.rewardType, fAmount);
			}

			// Upgrade prices and the max marker are only refreshed when the entry is owned; for
			// unowned entries they keep whatever they showed last.
			if(isOwned == true)
			{
				if(m_uiLvUpPrice != null) m_uiLvUpPrice.SetAmount(CURRENCY.GOLD, argData.GetUpgradeGold(argUpgrade));

				double fGem = argData.GetUpgradeGem(argUpgrade);
				if(m_uiLvUpGem != null)
				{
					if(fGem > 0)
					{
						m_uiLvUpGem.SetAmount(CURRENCY.GEM, fGem);
						m_uiLvUpGem.gameObject.SetActive(true);
					}
					else 
					{
						m_uiLvUpGem.gameObject.SetActive(false);
					}
				}

				// Shown once the level reaches or passes the table's maxUpgrade.
				m_objMaxUpgrade.SafeSetActive(argUpgrade >= argData.maxUpgrade);
			}
		}

		public override UIConquestMapDetail Open(int argInfo, EventEx.On onClose = null)
		{
			// A false result means no table row exists; Open then returns null and the popup stays
			// closed.
			if(true == Initialize(argInfo))
			{
				return base.Open(argInfo, onClose);
			}
			else
			{
				return null;
			}
		}

		public void OnClickEnter()
		{
			NConquestManager.ReqStartConquest(m_iConquestID);
			// After the start request, both this popup and the map popup are closed.
			ReqClose();

			UIConquestMap.RequestClose();
		}

		public void OnClickUpgrade()
		{
			NConquestManager.ReqLevelUpUserConquest(m_iConquestID);
		}

		void OnUserConquestLevelUp(UserConquest argUserConquest)
		{
			if(argUserConquest == null || argUserConquest.conquestID != m_iConquestID) return;

			SetUpgrade(NConquestData.GetTableData(m_iConquestID), argUserConquest.level);

			if(m_objUpgradeEffect != null)
			{
				// Deactivating and then reactivating restarts the effect on every level-up, even
				// when it is already showing.
				m_objUpgradeEffect.SetActive(false);
				m_objUpgradeEffect.SetActive(true);
			}
		}

		void OnStartStage(IStageData argStage, int argStageNo) { CloseSilently(); }
		void OnExitStage(IStageData argStage)
		{
			NConquestData table = argStage as NConquestData;
			if(table != null)
			{
				UserConquest userConquest = NConquestManager.GetUserConquest(table.Id);
				// Only owned conquests, level above zero, trigger a reopen after the stage ends.
				if(userConquest != null && userConquest.level > 0)	Open(table.Id);
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			UserConquest.onLevelUp.Delete(OnUserConquestLevelUp);
			NGameController.onStartStage.Delete(OnStartStage);
			NGameController.onExitStage.Delete(OnExitStage);
		}

		// Use this for initialization
		void Start()
		{
			// The interval display is fixed at 60.
			if(m_uiInterval != null) m_uiInterval.SetAmount(60);

			UserConquest.onLevelUp.Add(OnUserConquestLevelUp);
			NGameController.onStartStage.Add(OnStartStage);
			NGameController.onExitStage.Add(OnExitStage);
			CloseSilently();
		}
	}
}
