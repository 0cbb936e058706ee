/*
 * Counts how many skills the player could still raise with the current skill points and passes
 * that number to UpdateCount. Player level and skill points are cached from NUserManager, and
 * every change to either recomputes the count. A negative tab index counts across every tab the
 * player's level has opened. Otherwise only that one tab is counted, and only once its open level
 * is reached. Skills already at max level are skipped.
 */
using System.Linq;
using ObvaTro;

namespace FenbeTia
{
	public class UIIndicatorSkill : UIBaseIndicator
	{
		/// <summary>
		/// Cached copies of the observed player level and skill points; ApplyCount reads only
		/// these, not NUserManager directly.
		/// </summary>
		private int m_iPlayerLevel;
		private int m_iSkillPoint;
		[UnityEngine.SerializeField]
		private int m_iTabIndex = -1;

		private void ApplyCount()
		{
			// Inactive indicators skip the work; OnEnable recomputes once the object is active
			// again, provided the user is initialized.
			if (this.gameObject.activeInHierarchy == false)
				return;

			int nCount = 0;

			if (0 < m_iSkillPoint)
			{
				System.Collections.Generic.IEnumerable<NUserSkill> collection = null;

				if (m_iTabIndex < 0)
				{
					int nOpenTabNo = NCastleSettings.data.GetUserSkillOpenTab(m_iPlayerLevel);
					collection = NUserSkill.Table.Values.Where(x => x.tabNo <= nOpenTabNo);
				}
				else
				{
					int nOpenLevel = NCastleSettings.data.GetUserSkillOpenLevel(m_iTabIndex);
					if (nOpenLevel <= m_iPlayerLevel)
						collection = NUserSkill.GetTabSkills(m_iTabIndex);
				}

				if (collection != null)
				{
					var advIter = default(System.Collections.Generic.IEnumerator<NUserSkill>);

					// The loop stops when nCount reaches m_iSkillPoint, so the result never
					// exceeds the points; e.g. 2 points and 5 raisable skills gives 2.
					for (advIter = collection.GetEnumerator(); advIter.MoveNext() && nCount < m_iSkillPoint;)
					{
						if (advIter.Current == null)
							continue;

						var userSkill = NSkillManager.GetUserSkill(advIter.Current.Id);

						// A skill with no user record counts as raisable; one whose level reached
						// maxLevel is skipped.
						if (userSkill != null && advIter.Current.maxLevel <= userSkill.level)
							continue;

						nCount += 1;
					}

					advIter = null;
				}
			}

			UpdateCount(nCount);
		}

		private void OnPlayerLevel(ObvaTro.ObservableType.ObEncInt argPlayerLevel)
		{
			m_iPlayerLevel = argPlayerLevel;
			ApplyCount();
		}

		private void OnUserSP(ObvaTro.ObservableType.ObEncInt argSP)
		{
			m_iSkillPoint = argSP;
			ApplyCount();
		}

		private void OnEnable()
		{
			if (NUserManager.isInitialized.value)
				ApplyCount();
		}

		private void OnDestroy()
		{
			NUserManager.playerLevel.DelObserver(OnPlayerLevel);
			NUserManager.userSP.DelObserver(OnUserSP);
		}

		private void Start()
		{
			// The level is seeded directly here, while the skill point value is only ever set
			// through OnUserSP.
			m_iPlayerLevel = NUserManager.playerLevel;
			NUserManager.playerLevel.AddObserver(OnPlayerLevel);
			NUserManager.userSP.AddObserver(OnUserSP, true);
		}
	}
}
