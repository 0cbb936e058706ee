/*
 * Skill popup that lists the skills of the tab chosen in UIPlayerSkillTab.selectedTab and selects
 * the first of them. It shows the user's skill points and the reset price. Resetting goes through
 * a yes/no dialog or a rewarded video; when the video completes, OnRvResetSkillComplete resets the
 * skills. Start registers the tab and skill-point observers and then closes the popup silently.
 * Open refuses to show while skills are unavailable.
 */
using System.Collections.Generic;
using ObvaTro;
using ObvaTro.ObservableType;
using UnityEngine;
using UnityEngine.UI;

namespace FenbeTia {
  /// <summary>
  /// 보유중인 기술들을 보여주는 UI
  /// </summary>
  public class UIPlayerSkill : UIPopupGlobal<UIPlayerSkill> {
    [SerializeField]
    private UIPlayerSkillItemMaker m_uiItemMaker;
    [SerializeField]
    private UICurrencyAmount m_uiUserSP;
    [SerializeField]
    private UICurrencyAmount m_uiResetPrice;
    [SerializeField]
    private UIButtonRV m_uiRvResetButton;

    /// <summary>
    /// Starts at 0, so tab 0 never builds a list, and the same tab is not rebuilt twice.
    /// </summary>
    private int m_iCurrentTab = 0;

    private void Initialize(int argTabNo) {
      if (m_iCurrentTab == argTabNo) {
        return;
      }
      m_iCurrentTab = argTabNo;

      var userSkills = NUserSkill.GetTabSkills(m_iCurrentTab);
      ListSkills(userSkills);

      // The first skill of the tab is selected automatically. Nothing is selected when the list
      // has no first entry.
      var selectSkill = userSkills.SafeGetAt(0);
      if (selectSkill != null) {
        UIPlayerSkillItem.SelectSkill(selectSkill.Id);
      }
    }

    private void ListSkills(List<NUserSkill> argSkills) {
      if (m_uiItemMaker == null) {
        return;
      }

      // Cleared before the null check, so a null list leaves the view empty.
      m_uiItemMaker.ClearChildren();
      if (argSkills == null) {
        return;
      }

      foreach (var skill in argSkills) {
        if (skill == null) {
          continue;
        }

        var uiSkill = m_uiItemMaker.CreateChild();
        if (uiSkill == null) {
          continue;
        }

        uiSkill.Initialize(skill);
      }
    }

    public override void Open(EventEx.On onClose = null) {
      if (!NSkillManager.IsSkillAvailable(true)) {
        return;
      }
      // A value of 0 means no tab is chosen. Setting it to 1 changes the observed tab value so
      // that a list can appear.
      if (UIPlayerSkillTab.selectedTab.value == 0) {
        UIPlayerSkillTab.selectedTab.value = 1;
      }

      base.Open(onClose);
    }
    public override void Close() {
      base.Close();
    }

    public void OnClickResetSkill() {
      UIDialogYesNo.AskResetSkill();
    }
    public void OnRvResetSkill() {
      // The video is offered only when some skill points have been spent. Otherwise the no-points
      // event fires instead.
      if (NSkillManager.totalUsedSP > 0) {
        if (m_uiRvResetButton != null) {
          m_uiRvResetButton.OnClickOpenVideo();
        }
      } else {
        NSkillManager.onNoSkillPointToReset.Call();
      }
    }

    private void OnSelectedTab(int argTabNo) {
      Initialize(argTabNo);
    }

    private void OnUserSP(ObEncInt argUserSP) {
      // Converts the observable encrypted value to a plain int before it is displayed.
      int userSP = argUserSP;
      if (m_uiUserSP != null) {
        m_uiUserSP.SetAmount(CURRENCY.SKILL_POINT, userSP);
      }
    }

    public void OnRvResetSkillComplete() {
      NSkillManager.ResetUserSkills();
    }

    protected override void OnDestroy() {
      base.OnDestroy();

      UIPlayerSkillTab.selectedTab.DelObserver(OnSelectedTab);
      NUserManager.userSP.DelObserver(OnUserSP);
    }

    private void Start() {
      if (m_uiResetPrice != null) {
        // The reset price is read once from settings at Start and is not refreshed later.
        m_uiResetPrice.SetAmount(NRewardSettings.data.priceSkillReset);
      }

      UIPlayerSkillTab.selectedTab.AddObserver(OnSelectedTab, true);
      NUserManager.userSP.AddObserver(OnUserSP, true);

      CloseSilently();
    }
  }
} // FenbeTia
