/*
 * Map icon for a single conquest. Initialize places it at the table position, shows its upgrade
 * pips and battle level, and subscribes to conquest-added, level-up and current-stage events that
 * keep it current; OnDestroy removes those subscriptions. The indicator appears only when stage
 * progress is greater than a nonzero battle level, so owned entries, which have battle level 0,
 * never show it.
 */
using ObvaTro;
using UnityEngine;
using UnityEngine.UI;

namespace FenbeTia
{
	public class UIConquestMapItem : MonoBehaviour
	{
		[SerializeField] Text	m_txtLevel = null;
		[SerializeField] Text	m_txtUpgrade = null;
		[SerializeField]
		GameObject[] m_objUpgrades = null;
		[SerializeField] GameObject m_objIndicator = null;

		int m_iConquestID;
		int m_iBattleLevel;
		int m_iStageProgress;

		public void Initialize(NConquestData argData)
		{
			if(argData == null) return;
			m_iConquestID = argData.Id;

			RectTransform tf = GetComponent<RectTransform>();
			if(tf != null) tf.anchoredPosition = argData.iconPosition;

			UserConquest userConquest = NConquestManager.GetUserConquest(m_iConquestID);
			// Owned entries hide the battle level by passing 0; unowned entries show the table's
			// battle level.
			if(userConquest != null)
            {
				SetUpgrade(userConquest.level);
				SetBattleLevel(0);
			}
            else
            {
				SetUpgrade(0);
				SetBattleLevel(argData.battleLevel);
			}

			NConquestManager.onAddConquest.Add(OnAddUserConquest);
			UserConquest.onLevelUp.Add(OnUserConquestLevelUp);

			NUserManager.currentStage.AddObserver(OnUserStageProgress, true);
		}

		public void SetUpgrade(int argUpgrade)
		{
			// The displayed upgrade is level minus one. Level 3 lights pips 0 and 1 and shows
			// "+2"; level 1 lights none and shows "+0"; level 0 gives -1, which leaves the text
			// empty.
			int iUpgrade = argUpgrade - 1;
			if(m_objUpgrades != null)
			{
				for(int i = 0; i < m_objUpgrades.Length; ++i)
				{
					m_objUpgrades[i].SafeSetActive(i < iUpgrade);
				}
			}

			if(m_txtUpgrade != null)
			{
				string szUpgrade = string.Empty;
				if(iUpgrade >= 0) szUpgrade = "+" + iUpgrade.ToString();
				m_txtUpgrade.text = szUpgrade;
			}
		}

		public void SetBattleLevel(int argLevel)
		{
			m_iBattleLevel = argLevel;
			UpdateIndicator();

			if(m_txtLevel == null) return;
			m_txtLevel.text = argLevel.ToString();
			// Hidden at 0, which is what owned entries pass.
			m_txtLevel.gameObject.SetActive(argLevel > 0);
		}

		void UpdateIndicator()
		{
			if(m_objIndicator == null) return;
			bool isShow = false;
			// Example: with battle level 5, progress 6 shows the indicator and progress 5 does
			// not.
			if(m_iBattleLevel > 0 && m_iStageProgress > m_iBattleLevel) isShow = true;

			m_objIndicator.SetActive(isShow);
		}

		public void OnClick()
		{
			UIConquestMapDetail.RequestOpen(m_iConquestID);
		}

		void OnAddUserConquest(UserConquest argUserConquest)
		{
			// The event fires for every conquest, so only the one matching this icon's ID is
			// handled.
			if(argUserConquest == null || argUserConquest.conquestID != m_iConquestID) return;
			SetUpgrade(argUserConquest.level);
			SetBattleLevel(0);
		}

		void OnUserConquestLevelUp(UserConquest argUserConquest)
		{
			if(argUserConquest == null || argUserConquest.conquestID != m_iConquestID) return;
			SetUpgrade(argUserConquest.level);
		}

		void OnUserStageProgress(ObvaTro.ObservableType.ObEncInt argStageProgress)
		{
			m_iStageProgress = argStageProgress;
			UpdateIndicator();
		}

		void OnDestroy()
		{
			NConquestManager.onAddConquest.Delete(OnAddUserConquest);
			UserConquest.onLevelUp.Delete(OnUserConquestLevelUp);

			NUserManager.currentStage.DelObserver(OnUserStageProgress);
		}

		// Use this for initialization
		void Start()
		{

		}
	}
}
