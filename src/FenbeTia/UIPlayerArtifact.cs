/*
 * Popup that lists artifacts from the artifact table for one tab. Start registers OnSelectedTab on
 * the shared UIPlayerArtifactTab.selectedTab value and then closes the popup silently. Each tab
 * change rebuilds the list through Initialize and ListArtifacts. Open refuses to show until the
 * required stage is reached, and it sets the shared tab to 1 when it is still 0.
 */
using System.Collections.Generic;
using System.Linq;
using ObvaTro;
using UnityEngine;

namespace FenbeTia {
  /// <summary>
  /// 보유중인 유물들을 보여주는 UI
  /// </summary>
  public class UIPlayerArtifact : UIPopupGlobal<UIPlayerArtifact> {
    [SerializeField]
    private UIPlayerArtifactItemMaker m_uiItemMaker;

    /// <summary>
    /// Starts at 0, so a request for tab 0 is ignored. A tab of 1 or more must be chosen before any
    /// list is built.
    /// </summary>
    private int m_iCurrentTab = 0;

    private void Initialize(int argTabNo) {
      // Asking for the tab already shown does nothing, so the list is rebuilt only on a real tab
      // change.
      if (m_iCurrentTab == argTabNo) {
        return;
      }
      m_iCurrentTab = argTabNo;

      // 테이블에 있는 유물만 표시한다.
      ListArtifacts((from a in NArtifact.Table.Values where a.tabNo == m_iCurrentTab select a).ToList());
    }

    private void ListArtifacts(List<NArtifact> argArtifacts) {
      if (m_uiItemMaker == null) {
        return;
      }

      // Children are cleared before the null check, so a null list leaves the view empty rather
      // than stale.
      m_uiItemMaker.ClearChildren();
      if (argArtifacts == null) {
        return;
      }

      foreach (var artifact in argArtifacts) {
        if (artifact == null) {
          continue;
        }

        var uiSkill = m_uiItemMaker.CreateChild();
        if (uiSkill == null) {
          continue;
        }

        uiSkill.Initialize(artifact);
      }
    }

    public override void Open(EventEx.On onClose = null) {
      if (!NUserManager.IsEnoughStageProgress(NCastleSettings.data.artifactOpenStage, true, "유물 이용 불가")) {
        return;
      }
      // A value of 0 means no tab is chosen yet. Setting it to 1 changes the observed value so
      // that a list can appear.
      if (UIPlayerArtifactTab.selectedTab.value == 0) {
        UIPlayerArtifactTab.selectedTab.value = 1;
      }

      base.Open(onClose);
    }
    public override void Close() {
      base.Close();
    }

    private void OnSelectedTab(int argTabNo) {
      Initialize(argTabNo);
    }

    protected override void OnDestroy() {
      base.OnDestroy();

      // Removes the observer added in Start so the shared tab value no longer calls back into this
      // destroyed popup.
      UIPlayerArtifactTab.selectedTab.DelObserver(OnSelectedTab);
    }

    private void Start() {
      UIPlayerArtifactTab.selectedTab.AddObserver(OnSelectedTab, true);

      CloseSilently();
    }
  }
} // FenbeTia
