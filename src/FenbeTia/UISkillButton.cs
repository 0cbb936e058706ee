/*
 * Drives one skill slot button for a deployed unit's active skill. It shows the icon, a radial and
 * numeric cooldown, the mana cost and an availability highlight, and it forwards clicks.
 * InitActiveSkill must run first: it binds the button to a unit instance id, an original unit id
 * and a skill description, and it fetches the unit's cooldown ticker. Update polls that ticker
 * every frame. Handlers on shared static events refresh the ticker, mana cost and display mode.
 * The highlight shows only while both the cooldown flag and the mana flag are true.
 */
using ObvaTro;
using ObvaTro.ObservableType;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace FenbeTia
{
    public class UISkillButton : MonoBehaviour
    {
        [SerializeField] private Image                  m_imgIcon;
        [SerializeField] private GameObject             m_objCooltime;
        [SerializeField] private Image                  m_imgCooltime;
        [SerializeField] private Text                   m_txtCooltime;
        [SerializeField] private GameObject             m_objMana;
        [SerializeField] private Text                   m_txtMana;
        [SerializeField] private Text                   m_txtSlotNo;
        [SerializeField] private GameObject             m_objInGame;
        [SerializeField] private GameObject             m_objOutGame;
        [SerializeField] private GameObject             m_objAvailableNow;
        [SerializeField] private GameObject             m_objActiveNoTargeting;
        [SerializeField] private GameObject             m_objActiveTargeting;

        /// <summary>
        /// Set only by InitActiveSkill. Matching, TryAutoSkill and in-battle clicks act only when
        /// it is Active.
        /// </summary>
        private SkillActionType  m_eSkillType;
        /// <summary>
        /// Instance id of the battle unit, used with NGameController.FindUnit and to match skill
        /// events. m_iUnitID is the original unit id, used for level-up, stat options and the
        /// detail popup.
        /// </summary>
        private int              m_unitObjectID;
        private int              m_iUnitID;
        /// <summary>
        /// Mana cost shown on the button. It is 0 when no unit was given, which hides the mana
        /// badge.
        /// </summary>
        private int              m_iNeedMana;
        private SkillDescription     m_skillDesc;
        /// <summary>
        /// Cooldown ticker looked up by skill name from the unit's skill system. Null means no
        /// cooldown is being shown.
        /// </summary>
        private ActiveGameTicker m_tickerCool;

        /// <summary>
        /// Both flags start false, so the highlight stays off until UpdateCool and UpdateManaStatus
        /// have set them.
        /// </summary>
        private bool m_bEnoughMana;
        /// <summary>
        /// True when no cooldown is running, because UpdateCool stores its bReadyForCasting value
        /// here.
        /// </summary>
        private bool m_bCoolDown;

        // Properties ------------------------------
        public int unitObjectID
        {
            get { return m_unitObjectID; }
        }

        public SkillDescription skillDescription
        {
            get { return m_skillDesc; }
        }

        // Methods
        public bool IsUnitSkillButton(NUnitObject argUnitObj)
        {
            if (argUnitObj == null)
                return false;

            // Only an Active button takes the unit's active description. For any other type null
            // is compared, which never matches because m_skillDesc is non-null past the first
            // check.
            SkillDescription skillDesc = null;
            if (m_eSkillType == SkillActionType.Active)
                skillDesc = argUnitObj.ActiveSkillDesc;

            return IsUnitSkillButton(argUnitObj.Id, skillDesc);
        }

        public bool IsUnitSkillButton(int argInstanceID, SkillDescription argSkillDesc)
        {
            // An uninitialised button matches nothing, not even a null description.
            if (m_skillDesc == null)
                return false;

            if (argInstanceID != m_unitObjectID)
                return false;

            return (argSkillDesc == m_skillDesc);
        }

        public bool InitActiveSkill(NUnitObject argUnit)
        {
            if (argUnit == null)
                return false;

            // The ids are stored before InitSkill, so they stay set even when the description is
            // null and false is returned.
            m_eSkillType = SkillActionType.Active;
            m_unitObjectID = argUnit.Id;
            m_iUnitID = argUnit.OriginalUnitId;

            if (!InitSkill(argUnit.ActiveSkillDesc))
                return false;

            if (m_imgIcon != null)
            {
                Sprite newSpriteIcon = null;
                // Missing skill data leaves the icon sprite cleared to null instead of keeping the
                // previous icon.
                UnitSkill skillData = argUnit.ActiveSkillDesc.GetSkillData();
                if (skillData != null)
                    newSpriteIcon = NResourceManager.LoadSprite(ResourceCategoryType.IconActiveSkill, skillData.SkillIcon);
                m_imgIcon.sprite = newSpriteIcon;
            }
            m_objCooltime.SafeSetActive(false);

            // Fetching the ticker here lets a cooldown that is already running on the unit appear
            // at once.
            if (argUnit.SkillSystem != null && argUnit.ActiveSkillDesc != null)
                m_tickerCool = argUnit.SkillSystem.GetActionTicker(argUnit.ActiveSkillDesc.Name);

            SetMana(argUnit);

            return true;
        }

        private bool InitSkill(SkillDescription argSkillDesc)
        {
            if (argSkillDesc == null)
                return false;

            m_skillDesc = argSkillDesc;

            // Spawnable-area skills show the targeting marker, and every other cast position type
            // shows the non-targeting one.
            bool bSpawnableArea = (argSkillDesc.CastPositionType == CastPositionType.SpawableArea);

            m_objActiveNoTargeting.SafeSetActive(!bSpawnableArea);
            m_objActiveTargeting.SafeSetActive(bSpawnableArea);
            return true;
        }

        private void OnSkillExecuted(SkillSystem argSkillSystem)
        {
            if (m_skillDesc == null || argSkillSystem == null)
                return;

            // The ticker is fetched again after each execution so the new cooldown is tracked.
            m_tickerCool = argSkillSystem.GetActionTicker(m_skillDesc.Name);
        }

        private void UpdateCool()
        {
            bool bReadyForCasting = true;
            if (m_tickerCool != null)
            {
                // An expired ticker is released, so later frames skip it until a new execution
                // fetches another one.
                if (m_tickerCool.RemainTime > 0f)
                {
                    if (m_imgCooltime != null)
                    {
                        // This is the remaining share of the cooldown. For example, a Progress of
                        // 0.25 gives a fill of 0.75, which shrinks to 0 as the cooldown ends.
                        float fillAmount = 1f - m_tickerCool.Progress;
                        m_imgCooltime.fillAmount = fillAmount;
                    }
                    if (m_txtCooltime != null)
                    {
                        // The time is rounded up, so 2.1 s shows 3 and 0.2 s shows 1. The label
                        // never reads 0 while the cooldown runs.
                        m_txtCooltime.text = Mathf.CeilToInt(m_tickerCool.RemainTime).ToString();
                    }
                    bReadyForCasting = false;
                }
                else
                    m_tickerCool = null;
            }

            m_objCooltime.SafeSetActive(!bReadyForCasting);
            // The highlight is recomputed only when readiness flips, not on every frame.
            if (m_bCoolDown != bReadyForCasting)
            {
                m_bCoolDown = bReadyForCasting;
                ApplyAvailableNow();
            }
        }

        private void SetMana(NUnitObject argUnitObject)
        {
            if (argUnitObject != null)
                m_iNeedMana = argUnitObject.GetActiveMana();
            else
                m_iNeedMana = 0;

            if (m_txtMana != null)
                m_txtMana.text = m_iNeedMana.ToString();

            // A zero cost hides the badge, but UpdateManaStatus still runs and counts the skill as
            // affordable.
            m_objMana.SafeSetActive(m_iNeedMana > 0);

            // The cost is checked against the current user mana right away instead of waiting for
            // the next mana change.
            UpdateManaStatus(NUserManager.manaCurrent);
        }

        private void UpdateManaStatus(float argUserMana)
        {
            // For example, a cost of 30 with 29.5 mana is not enough and turns the label red.
            bool bEnoughMana = (m_iNeedMana <= argUserMana);
            if (m_txtMana != null)
                m_txtMana.color = (bEnoughMana) ? Color.white : Color.red;

            if (m_bEnoughMana != bEnoughMana)
            {
                m_bEnoughMana = bEnoughMana;
                ApplyAvailableNow();
            }
        }

        private void ApplyAvailableNow()
        {
            m_objAvailableNow.SafeSetActive(m_bCoolDown && m_bEnoughMana);
        }

        private void SetMode(bool argInGame)
        {
            m_objInGame.SafeSetActive(argInGame);
            m_objOutGame.SafeSetActive(!argInGame);
        }

        public bool TryAutoSkill()
        {
            // Only an initialised active button can auto cast, and only in battle while its unit
            // still exists. The unit's own result is returned, and the board uses it to stop after
            // the first success.
            if (m_skillDesc == null || m_eSkillType != SkillActionType.Active)
                return false;

            if (NGameController.IsOutOfBattle)
                return false;

            NUnitObject unitObj = NGameController.FindUnit(m_unitObjectID);
            if (unitObj == null)
                return false;

            return unitObj.TryExecuteActiveAuto();
        }

        public void SetSlotIndex(int argIndex)
        {
            if (m_txtSlotNo != null)
            {
                // Slots are zero-based, so index 0 shows "1".
                m_txtSlotNo.text = (argIndex + 1).ToString();
            }
        }

        // Event ------------------------------
        public void OnClickCast()
        {
            // Out of battle a click opens the unit detail popup, unless the battle deploy popup is
            // open.
            if (NGameController.IsOutOfBattle)
            {
                var uiBattleDeploy = UIPopupGlobal<UIBattleUnitDeploy, DECK_TYPE>.GetPopup();
                if (uiBattleDeploy == null || !uiBattleDeploy.isOpend)
                    FenbeTia.UIUnitDetail.OpenUnitDetail(m_iUnitID);
            }
            else
            {
                // In battle a click asks the unit, found by instance id, to execute its active
                // action. If the unit is missing, the click does nothing.
                if (m_eSkillType == SkillActionType.Active)
                {
                    NUnitObject unitObj = NGameController.FindUnit(m_unitObjectID);
                    if (unitObj == null)
                        return;

                    unitObj.TryExecuteActiveAction();
                }
            }
        }

        private void OnSkillExecuted(NUnitObject argUnit, SkillDescription argSkillDesc)
        {
            if (argUnit == null)
                return;

            // Execution events arrive for every unit, so only those for this button's unit and
            // skill refresh the ticker.
            if (!IsUnitSkillButton(argUnit.Id, argSkillDesc))
                return;

            OnSkillExecuted(argUnit.SkillSystem);
        }

        private void OnResetSkillSystem(SkillSystem argSkill)
        {
            // Only resets of this button's own unit apply. Dropping the ticker lets the next
            // UpdateCool report the skill as ready.
            if (argSkill == null || argSkill.ownedActor == null || argSkill.ownedActor.Id != m_unitObjectID)
                return;

            if(m_tickerCool != null)
            {
                m_tickerCool = null;
                m_objCooltime.SafeSetActive(false);
            }
        }

        private void OnUnitLevelUp(UserUnit argUserUnit)
        {
            if (argUserUnit == null || argUserUnit.unitID != m_iUnitID)
                return;

            // The hero object is used to read the mana cost again, since a level-up may change it.
            SetMana(NHeroManager.GetHeroObject(m_iUnitID));
        }

        private void OnUserMana(ObEncFloat argUserMana)
        {
            UpdateManaStatus(argUserMana);
        }

        private void OnStartStage(IStageData argStageData, int argStageNo)
        {
            SetMode(true);
        }

        private void OnExitStage(IStageData argStageData)
        {
            SetMode(false);
        }

        private void OnUnitOptionChanged(int argUnitID, STAT_OPTION argOption, float argValue)
        {
            if (argUnitID != m_iUnitID)
                return;

            // Only the skill mana option matters here. If the battle unit can't be found, SetMana
            // falls back to a cost of 0.
            if (argOption == STAT_OPTION.UNIT_SKILL_MP)
                SetMana(NGameController.FindUnit(m_unitObjectID));
        }

        private void OnDestroy()
        {
            // Each handler added in Start is removed here, so the shared events stop calling into
            // a destroyed button.
            UserUnit.onLevelUp.Delete(OnUnitLevelUp);
            NUnitObject.onSkillExecuted.Delete(OnSkillExecuted);
            SkillSystem.onResetAll.Delete(OnResetSkillSystem);
            NUnitOptionStat.onUnitOption.Delete(OnUnitOptionChanged);
            NUserManager.manaCurrent.DelObserver(OnUserMana);
            NGameController.onStartStage.Delete(OnStartStage);
            NGameController.onExitStage.Delete(OnExitStage);
        }

        // Unity Callbacks ------------------------
        private void Start()
        {
            // Applies whatever flags InitActiveSkill has already set, since it may run before
            // Start.
            ApplyAvailableNow();
            UserUnit.onLevelUp.Add(OnUnitLevelUp);
            NUnitObject.onSkillExecuted.Add(OnSkillExecuted);
            SkillSystem.onResetAll.Add(OnResetSkillSystem);
            NUnitOptionStat.onUnitOption.Add(OnUnitOptionChanged);
            NUserManager.manaCurrent.AddObserver(OnUserMana, true);
            NGameController.onStartStage.Add(OnStartStage);
            NGameController.onExitStage.Add(OnExitStage);

            // Chooses the in-game or out-game look from the current state, because stage events
            // fired before Start were missed.
            SetMode(NGameController.IsBattleStarted);
        }

        private void Update()
        {
            UpdateCool();
        }
    }

}
