/*
 * Skill detail popup that shows one skill's description, max-level marker and level-up button, and
 * plays a 3-second effect when the skill levels up. Open runs Initialize before the base open. The
 * level-up click only sends a request to NSkillManager. The view is refreshed from the skill
 * level-up event, the skill reset event and changes to the skill-point currency. A currency change
 * matters because the level-up button is interactable only while at least 1 skill point is held.
 */
using System.Collections;
using ObvaTro;
using UnityEngine;
using UnityEngine.UI;

namespace FenbeTia {
  /// <summary>
  /// 기술 상세 보기 UI
  /// </summary>
  public class UIPlayerSkillDetail : UIPopupGlobal<UIPlayerSkillDetail, int> {
    [SerializeField]
    private UIPlayerSkillItem m_uiSkillItem;
    [SerializeField]
    private Text m_txtDesc;
    [SerializeField]
    private Button m_btnLevelUp;
    [SerializeField]
    private GameObject m_objMaxLevel;
    [SerializeField]
    private GameObject m_objLevelUpFx;

    private int m_iSkillID;
    private Coroutine m_coEffect;

    public void Initialize(int argUserSkillID) {
      NUserSkill skillData = NUserSkill.GetTableData(argUserSkillID);
      if (skillData == null) {
        return;
      }

      m_iSkillID = argUserSkillID;

      int iLevel = 0;
      var userSkill = NSkillManager.GetUserSkill(argUserSkillID);
      // Any existing user skill supplies its level. A missing skill is shown at level 0.
      if (userSkill != null) {
        iLevel = userSkill.level;
      }

      if (m_uiSkillItem != null) {
        m_uiSkillItem.Initialize(skillData, iLevel);
      }

      SetLevel(skillData, iLevel);
      // Cancels any effect still playing from an earlier skill.
      StopLevelUpEffect();
    }

    private void SetLevel(NUserSkill argSkillData, int argLevel) {
      if (argSkillData == null) {
        return;
      }

      m_txtDesc.SetOptionDescription(argSkillData.description, argSkillData.optionList, argLevel);

      // Reaching maxLevel shows the max marker but does not hide the button.
      bool bMaxLevel = argLevel >= argSkillData.maxLevel;
      m_objMaxLevel.SafeSetActive(bMaxLevel);

      if (m_btnLevelUp != null) {
        // Interactable depends only on holding at least 1 skill point, not on the level.
        m_btnLevelUp.interactable = NUserManager.HasEnoughMoney(CURRENCY.SKILL_POINT, 1);
      }
    }

    public override UIPlayerSkillDetail Open(int argInfo, EventEx.On onClose = null) {
      Initialize(argInfo);
      return base.Open(argInfo, onClose);
    }

    private void StopLevelUpEffect() {
      if (m_coEffect != null) {
        StopCoroutine(m_coEffect);
        m_coEffect = null;
      }

      if (m_objLevelUpFx != null) {
        m_objLevelUpFx.SetActive(false);
      }
    }
    private IEnumerator CoShowLevelUpEffect() {
      // Turning the effect off and then on makes it replay even if it is already active. It is
      // hidden again after 3 seconds.
      if (m_objLevelUpFx != null) {
        m_objLevelUpFx.SetActive(false);
        m_objLevelUpFx.SetActive(true);
      }
      yield return new WaitForSeconds(3f);
      if (m_objLevelUpFx != null) {
        m_objLevelUpFx.SetActive(false);
      }

      m_coEffect = null;
    }

    public void OnClickLevelUp() {
      NSkillManager.ReqLevelUpUserSkill(m_iSkillID);
    }

    private void OnUserSkillLevelUp(UserSkill argUserSkill) {
      if (argUserSkill == null || argUserSkill.skillID != m_iSkillID) {
        return;
      }

      // Rereads the table row for the stored ID and restarts the effect from the beginning.
      SetLevel(NUserSkill.GetTableData(m_iSkillID), argUserSkill.level);
      StopLevelUpEffect();
      m_coEffect = StartCoroutine(CoShowLevelUpEffect());
    }

    private void OnUserSkillReset() {
      // After a reset the whole view is rebuilt from the user's current skill data, which also
      // stops the effect.
      Initialize(m_iSkillID);
    }

    private void OnMoneyChanged(CURRENCY argCurrency, double argAmount, string argLog) {
      // Only skill-point changes matter here. The current level is reread so that the button state
      // follows the new balance.
      if (argCurrency != CURRENCY.SKILL_POINT) {
        return;
      }

      int iLevel = 0;
      var userSkill = NSkillManager.GetUserSkill(m_iSkillID);
      if (userSkill != null) {
        iLevel = userSkill.level;
      }
      SetLevel(NUserSkill.GetTableData(m_iSkillID), iLevel);
    }

    protected override void OnDestroy() {
      base.OnDestroy();

      UserSkill.onLevelUp.Delete(OnUserSkillLevelUp);
      NSkillManager.onUserSkillReset.Delete(OnUserSkillReset);
      NUserManager.onMoneyChanged.Delete(OnMoneyChanged);
    }

    private void Start() {
      UserSkill.onLevelUp.Add(OnUserSkillLevelUp);
      NSkillManager.onUserSkillReset.Add(OnUserSkillReset);
      // Handlers are registered before the popup is closed silently, so they stay active while it
      // is hidden and are removed in OnDestroy.
      NUserManager.onMoneyChanged.Add(OnMoneyChanged);

      CloseSilently();
    }
  }
} // FenbeTia
