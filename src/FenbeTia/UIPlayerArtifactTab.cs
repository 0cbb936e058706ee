/*
 * Tab button for the artifact tab numbered m_tabValue. It is locked while that number is above the
 * highest tab open at the player's level. Start labels the tab with its number and its opening
 * level. It hides the tab when no artifact in the table belongs to it. Otherwise it observes the
 * player level to keep the lock marker current.
 */
using ObvaTro;
using ObvaTro.ObservableType;
using UnityEngine;
using UnityEngine.UI;

namespace FenbeTia {
  /// <summary>
  /// 유물 탭
  /// </summary>
  public class UIPlayerArtifactTab : UIButtonTab<UIPlayerArtifactTab, int> {
    [SerializeField] private Text m_txtTabName = null;
    [SerializeField] private GameObject m_objLock = null;
    [SerializeField] private Text m_txtOpenCondition = null;

    public override void OnClick() {
      // Clicks on a locked tab are dropped. For example, if level settings open tabs up to 2, a
      // click on tab 3 returns here.
      if (m_tabValue > NCastleSettings.data.GetUserArtifactOpenTab(NUserManager.playerLevel)) {
        return;
      }

      base.OnClick();
    }

    public void OnPlayerLevel(ObEncInt argPlayerLevel) {
      int iPlayerLevel = argPlayerLevel;
      // Applies the same rule as OnClick, so the lock marker matches whether a click would be
      // accepted.
      var bIsDisplayLock = m_tabValue > NCastleSettings.data.GetUserArtifactOpenTab(iPlayerLevel);
      m_objLock.SafeSetActive(bIsDisplayLock);
    }

    protected override void OnDestroy() {
      base.OnDestroy();

      NUserManager.playerLevel.DelObserver(OnPlayerLevel);
    }

    protected override void Start() {
      base.Start();

      if (m_txtTabName != null) {
        m_txtTabName.text = m_tabValue.ToString();
      }

      if (m_txtOpenCondition != null) {
        int iOpenLevel = NCastleSettings.data.GetUserArtifactOpenLevel(m_tabValue);
        m_txtOpenCondition.SetLevelText(iOpenLevel);
      }

      // 해당 탭에 유물이 하나도 없으면 탭 메뉴를 숨긴다.
      var bExist = false;
      using (var er = NArtifact.Table.Values.GetEnumerator()) {
        while (er.MoveNext()) {
          if (er.Current == null) {
            continue;
          }

          if (er.Current.tabNo == m_tabValue) {
            bExist = true;
            break;
          }
        }
      }
      if (!bExist) {
        // The tab is hidden and returns before the observer is added, so a tab with no artifacts
        // never reacts to level changes.
        gameObject.SetActive(false);
        return;
      }

      NUserManager.playerLevel.AddObserver(OnPlayerLevel, true);
    }
  }
} // FenbeTia
