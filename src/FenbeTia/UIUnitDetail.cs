/*
 * Shows a detail popup for one unit, filled either from an owned unit record or, failing that,
 * from table data for a unit the player may not own. Open chooses between the two Initialize
 * paths, and each path stores the unit ID in the shared currentUnitID value and fills the model,
 * stats, skill tabs, card upgrade panel and class and buy buttons. Start subscribes to manager,
 * unit and card events and OnDestroy removes the same handlers. Each handler refreshes only when
 * the event concerns the unit currently shown. Choosing a skill tab reaches OnSelectedSkillTab
 * through an observer, which rebuilds the skill description panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using ObvaTro;

namespace FenbeTia
{
    public class UIUnitDetail : UIPopupGlobal<UIUnitDetail, int>
    {
        /// <summary>
        /// When at least one handler is registered, OnClickUpgradeCard passes the card ID to those
        /// handlers instead of sending the upgrade request itself.
        /// </summary>
        public static EventEx.Type<int> onAskCardLevelUp = new EventEx.Type<int>();

        // 영웅 정보
        [SerializeField] UIHeroListItem m_uiUnitItem = null;
        [SerializeField] UICurrencyAmount m_uiLvUpPrice = null;
        [SerializeField] GameObject m_objMaxLevel = null;

        // 능력치
        [SerializeField] Text m_txtAttakPower = null;
        [SerializeField] Text m_txtAttakSpeed = null;
        [SerializeField] Text m_txtHitPoint = null;
        /// <summary>
        /// Row holding the hit point text; SetStat hides it when the hit point value is not
        /// positive.
        /// </summary>
        [SerializeField] GameObject m_objHitPoint = null;
        /// <summary>
        /// Spacing goes from 0 to 8 when the hit point row is hidden, to fill the gap left by that
        /// row.
        /// </summary>
        [SerializeField] VerticalLayoutGroup m_layoutStats = null;

        // 스킬 설명
        [SerializeField] Text m_txtSkillMana = null;
        [SerializeField] Text m_txtSkillCool = null;
        [SerializeField] Text m_txtSkillDesc = null;
        [SerializeField] GameObject m_objSkillMana = null;
        [SerializeField] GameObject m_objSkillCool = null;
        [SerializeField] UIUnitModel m_uiModel = null;

        // 직업
        [SerializeField] GameObject m_objClassButton = null;
        [SerializeField] Button m_btnClassChange = null;
        [SerializeField] UICurrencyAmount m_uiClassChangePrice = null;
        [SerializeField] UIUnitDetailClass m_uiClassInfo = null;

        // 구매
        [SerializeField] GameObject m_objBuyButton = null;

        // 스킬 리스트
        [SerializeField] UIUnitDetailSkillTabMaker m_uiSkillTabMaker = null;

        // 강화
        [SerializeField] UIButtonPressing m_btnLevelUp = null;

        // 장비
        [SerializeField] GameObject m_objEquipInfos = null;

        // 유닛 카드
        [SerializeField] GameObject m_objUpgrade = null;
        [SerializeField] Image m_imgUnitCard = null;
        [SerializeField] Slider m_sliderCardAmount = null;
        [SerializeField] Text m_txtCardAmount = null;
        /// <summary>
        /// Filled by index from the next card level's prices, with the card-count entry already
        /// removed.
        /// </summary>
        [SerializeField] UICurrencyAmount[] m_uiUpgradePrices = null;

        /// <summary>
        /// Static, so it is shared by every instance; the Initialize paths set it, Close and
        /// CloseSilently set it to 0, and all click and event handlers read it to learn which unit
        /// is shown.
        /// </summary>
        public static EventEx.Value<int> currentUnitID = new EventEx.Value<int>();

        /// <summary>
        /// Tries the owned unit first, then falls back to table data. If both return false, the
        /// popup is not opened and null is returned. Example: for an unowned unit that has a table
        /// row, GetUserUnit fails and the second path fills the buy and class-change buttons.
        /// </summary>
        public override UIUnitDetail Open(int argInfo, EventEx.On onClose = null)
        {
            bool success = Initialize(NHeroManager.GetUserUnit(argInfo));
            if (!success)
            {
                success = Initialize(Unit.GetTableData(argInfo));
                if (!success)
                {
                    return null;
                }
            }
            return base.Open(argInfo, onClose);
        }

        public override void Close()
        {
            // Set to 0 so handlers that compare an incoming unit ID with this value, such as
            // OnUnitOptionStat which has no open check, no longer match while the popup is closed.
            currentUnitID.value = 0;
            base.Close();
        }

        public override void CloseSilently()
        {
            currentUnitID.value = 0;
            base.CloseSilently();
        }

        /// <summary>
        /// Fills the popup for a unit the player owns. It returns false on a null record or a
        /// missing table row, and in that case currentUnitID is left unchanged. The buy and
        /// class-change buttons are hidden because the unit is already owned.
        /// </summary>
        bool Initialize(UserUnit argUserUnit)
        {
            if (argUserUnit == null)
            {
                return false;
            }

            Unit unit = Unit.GetTableData(argUserUnit.unitID);
            if (unit == null)
            {
                return false;
            }

            currentUnitID.value = argUserUnit.unitID;

            if (m_uiUnitItem != null)
            {
                m_uiUnitItem.Initialize(argUserUnit);
            }

            if (m_uiLvUpPrice != null)
            {
                // Shows the price of the step from the current level to the next one.
                m_uiLvUpPrice.SetAmount(unit.GetLevelUpPrice(argUserUnit.level));
            }

            if (m_uiModel != null)
            {
                m_uiModel.SetModel(unit);
            }

            SetUnitStatus(unit, argUserUnit.level);
            ListSkills(SkillDescriptionHelper.LoadUnitSkillDescMap(argUserUnit.unitID), unit.passiveArtifact);

            // The class button appears only when the unit's group has class data.
            m_objClassButton.SafeSetActive(Unit.IsExistClass(unit.groupID));
            m_btnClassChange.SafeSetActive(false);
            m_objBuyButton.SafeSetActive(false);
            return true;
        }

        /// <summary>
        /// Fills the popup from table data. The level comes from any owned unit of the same group,
        /// or is 1 when none is owned. Buying is offered only when no group member is owned and the
        /// unit's preUnitID is 0.
        /// </summary>
        bool Initialize(Unit argUnitData)
        {
            if (argUnitData == null)
            {
                return false;
            }

            currentUnitID.value = argUnitData.Id;

            int unitLevel = 1;
            bool canBuy = false;

            Unit existingUnitData = null;
            UserUnit existingUnit = NHeroManager.GetUserUnitGroup(argUnitData.groupID);
            if (existingUnit != null)
            {
                unitLevel = existingUnit.level;
                existingUnitData = Unit.GetTableData(existingUnit.unitID);
            }
            else
            {
                // A unit with a nonzero preUnitID has to be reached through its predecessor, so it
                // gets no buy button.
                canBuy = argUnitData.preUnitID == 0;
            }

            if (m_uiUnitItem != null)
            {
                m_uiUnitItem.Initialize(argUnitData);
                m_uiUnitItem.SetLevel(unitLevel, false);
            }

            if (m_uiModel != null)
            {
                m_uiModel.SetModel(argUnitData);
            }

            SetUnitStatus(argUnitData, unitLevel);
            ListSkills(SkillDescriptionHelper.LoadUnitSkillDescMap(argUnitData.Id), argUnitData.passiveArtifact);

            m_objClassButton.SafeSetActive(Unit.IsExistClass(argUnitData.groupID));
            bool canChangeClass = false;
            bool needBuyPreUnit = false;
            if (existingUnitData != null)
            {
                // The class-change button is clickable only when the owned group member is exactly
                // this unit's predecessor. It is visible unless IsParentClass on the owned unit
                // returns true for this ID. Example: owned unit A and target B with preUnitID A
                // gives a clickable button, provided the parent check is false.
                if (existingUnitData.Id == argUnitData.preUnitID)
                {
                    needBuyPreUnit = true;
                }

                canChangeClass = !existingUnitData.IsParentClass(argUnitData.Id);
            }

            if (m_btnClassChange != null)
            {
                m_btnClassChange.interactable = needBuyPreUnit;
                // With no owned group member, canChangeClass stays false and the button is hidden.
                m_btnClassChange.gameObject.SetActive(canChangeClass);
            }

            if (m_uiClassChangePrice != null)
            {
                m_uiClassChangePrice.SetAmount(argUnitData.classPrice);
            }

            m_objBuyButton.SafeSetActive(canBuy);
            return true;
        }

        /// <summary>
        /// The "0.#" format keeps at most one decimal, e.g. 12.34 becomes "12.3" and 5.0 becomes
        /// "5".
        /// </summary>
        void SetStat(float argAttackPower, float argAttackSpeed, float argHitPoint)
        {
            if (m_txtAttakPower != null)
            {
                m_txtAttakPower.text = argAttackPower.ToString("0.#");
            }

            if (m_txtAttakSpeed != null)
            {
                m_txtAttakSpeed.text = argAttackSpeed.ToString("0.#");
            }

            if (m_txtHitPoint != null)
            {
                m_txtHitPoint.text = argHitPoint.ToString("0.#");
            }

            bool hasHitPoint = argHitPoint > 0;
            if (m_objHitPoint != null)
            {
                m_objHitPoint.SetActive(hasHitPoint);
            }

            if (m_layoutStats != null)
            {
                m_layoutStats.spacing = hasHitPoint ? 0 : 8;
            }
        }

        /// <summary>
        /// The mana and cooldown rows are hidden at zero, but their texts are still written, so a
        /// hidden row holds "0".
        /// </summary>
        void SetSkillDesc(int argMana, float argCool, string argDesc)
        {
            m_objSkillMana.SafeSetActive(argMana > 0);
            m_objSkillCool.SafeSetActive(argCool > 0f);

            if (m_txtSkillMana != null)
            {
                m_txtSkillMana.text = argMana.ToString();
            }

            if (m_txtSkillCool != null)
            {
                m_txtSkillCool.text = argCool.ToString("0.#");
            }

            if (m_txtSkillDesc != null)
            {
                m_txtSkillDesc.text = argDesc;
            }
        }

        /// <summary>
        /// Computes the displayed attack power, attack interval and hit points for the given level,
        /// then refreshes the card panel, the max-level badge and the equipment area. The bonuses
        /// are added first and then scaled by a rate. Only CAPTAIN units get hit points, so for
        /// every other deck type hp stays 0 and the HP row is hidden.
        /// </summary>
        void SetUnitStatus(Unit argUnit, int argLevel)
        {
            float attackPower = 0f;
            float attackSpeed = 0f;
            float hitPoint = 0f;
            float attackCoolTime = 0f;

            // The deck type selects which global damage options apply and whether HP and equipment
            // are shown.
            DECK_TYPE deckType = argUnit.GetUnitDeckType();
            NArtifact passiveArtifact = null;

            UnitStatus unitStatus = argUnit.statusData;
            if (unitStatus != null)
            {
                attackPower = unitStatus.GetLevelStatus(StatusType.PhysicalDamage, argLevel);
                attackSpeed = unitStatus.GetLevelStatus(StatusType.AttackSpeed, argLevel);

                // Global bonuses for this deck type; the per-unit options below are added on top
                // of them.
                float damageAddBonus = NOptionStat.GetOption(deckType.GetDamageAddOption());
                float damageRateBonus = NOptionStat.GetOption(deckType.GetDamageRateOption());
                float speedBonus = 1f; // 스킬 타입 유닛에 사용
                float hpAddBonus = 0f;
                float hpRateBonus = 0f;
                if (deckType == DECK_TYPE.CAPTAIN)
                {
                    hitPoint = unitStatus.GetLevelStatus(StatusType.MaxHp, argLevel);
                    hpRateBonus = NOptionStat.GetOption(STAT_OPTION.CAPTAIN_MAX_HP);   // 용사 체력만 적용
                }

                // The card comes only from statusData, so with no status row it stays null and the
                // upgrade panel is hidden.
                passiveArtifact = unitStatus.unitCard;

                NUnitOptionStat unitOptionStat = NOptionStat.GetUnitOption(argUnit.Id);
                if (unitOptionStat != null)
                {
                    damageAddBonus += unitOptionStat.GetOption(STAT_OPTION.UNIT_DAMAGE_ADD);
                    damageRateBonus += unitOptionStat.GetOption(STAT_OPTION.UNIT_DAMAGE);
                    hpAddBonus += unitOptionStat.GetOption(STAT_OPTION.UNIT_HP_ADD);
                    hpRateBonus += unitOptionStat.GetOption(STAT_OPTION.UNIT_SKILL_HP);
                    speedBonus += unitOptionStat.GetOption(STAT_OPTION.UNIT_ATTACK_SPEED);
                }

                // Example: base 100, add bonus 10 and rate 0.2 gives (100 + 10) × 1.2 = 132.
                attackPower = (attackPower + damageAddBonus) * (1f + damageRateBonus);
                // Turns the speed stat into a multiplier for the cooldown. Example: speed 1.0 with
                // speedBonus 1.2 gives 2 − 1.2 = 0.8.
                attackSpeed = 2f - attackSpeed * speedBonus;

                if (deckType == DECK_TYPE.CAPTAIN)
                {
                    hitPoint = (hitPoint + hpAddBonus) * (1f + hpRateBonus);
                }
            }

            int cardLevel = SetUnitCard(passiveArtifact);

            // Averages the cooldowns of the non-null default skills. With one skill no division is
            // needed, and with none the value stays 0, which makes the shown interval 0.
            UnitSkillDescription skillDesc = SkillDescriptionHelper.LoadUnitSkillDescMap(argUnit.Id);
            if (skillDesc != null && skillDesc.DefaultDescMap != null)
            {
                int skillCount = 0;
                var enumerator = skillDesc.DefaultDescMap.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    var desc = enumerator.Current.Value;
                    if (desc == null)
                    {
                        continue;
                    }
                    attackCoolTime += desc.CoolTime;
                    skillCount++;
                }

                if (skillCount > 1)
                {
                    attackCoolTime /= skillCount;
                }
            }

            // The shown attack speed is the average cooldown times the multiplier. Example:
            // cooldowns 1.0 and 2.0 average to 1.5, and 1.5 × 0.8 = 1.2.
            SetStat(attackPower, attackCoolTime * attackSpeed, hitPoint);

            m_objMaxLevel.SafeSetActive(argUnit.IsMaxLevel(argLevel));

            bool showEquip = false;
            // Equipment info is shown only for BATTLE and CAPTAIN units.
            if (deckType == DECK_TYPE.BATTLE || deckType == DECK_TYPE.CAPTAIN)
            {
                showEquip = true;
            }
            m_objEquipInfos.SafeSetActive(showEquip);
        }

        /// <summary>
        /// Builds the text, mana and cooldown for the tab named argSkillName. The name "ARTIFACT"
        /// is the one AddSkillTab gives the artifact tab. Every other name is looked up in the
        /// unit's skill descriptions.
        /// </summary>
        void SetSkillDescription(string argSkillName, UnitStatus argStatus, int argLevel)
        {
            int mana = 0;
            float cool = 0f;
            string desc = string.Empty;
            Unit unit = argStatus != null ? Unit.GetTableData(argStatus.Id) : null;

            if (argSkillName == "ARTIFACT")
            {
                NArtifact artifact = unit != null ? unit.passiveArtifact : null;
                if (artifact != null)
                {
                    // Caps the level at the artifact's maxLevel when that is positive. Example:
                    // maxLevel 5 and level 8 give 5, while maxLevel 0 leaves 8 as it is.
                    int level = artifact.maxLevel > 0 ? Mathf.Min(artifact.maxLevel, argLevel) : argLevel;
                    desc = artifact.desc.GetOptionDescription(artifact.optionList, level);
                }
            }
            else if (argStatus != null)
            {
                SkillDescription skillDesc = null;
                UnitSkillDescription skillDescList = SkillDescriptionHelper.LoadUnitSkillDescMap(argStatus.Id);
                if (skillDescList != null)
                {
                    skillDesc = skillDescList.GetDescription(argSkillName);
                    if (skillDesc != null)
                    {
                        UnitSkill unitSkill = skillDesc.GetSkillData();
                        if (unitSkill != null)
                        {
                            cool = skillDesc.CoolTime;
                            desc = unitSkill.GetDescription(argLevel);

                            // Each CreateDescription call takes the current text and returns
                            // updated text. Damage is passed multiplied by 100, e.g. 0.35 becomes
                            // 35.
                            desc = StatusType.PhysicalDamage.CreateDescription(argStatus.GetLevelStatus(StatusType.PhysicalDamage, argLevel) * 100f, desc);
                            desc = StatusType.AttackRange.CreateDescription(argStatus.GetLevelStatus(StatusType.AttackRange, argLevel), desc);
                            desc = StatusType.SightRange.CreateDescription(argStatus.GetLevelStatus(StatusType.SightRange, argLevel), desc);

                            // Guard stats always come from the active skill's description,
                            // whichever tab is selected.
                            desc = GetSkillDescription(desc, skillDescList.ActiveDesc, argLevel);
                        }
                    }

                    // Mana and the cooldown adjustment apply only to the active skill of a BATTLE
                    // unit. In any other case mana stays 0, so its row is hidden, and cool keeps
                    // the base CoolTime.
                    if (skillDescList.ActiveDesc != null && skillDescList.ActiveDesc.Name == argSkillName)
                    {
                        float spendMana = argStatus.GetLevelStatus(StatusType.Skill1_Mana, argLevel);
                        if (unit != null && unit.GetUnitDeckType() == DECK_TYPE.BATTLE)
                        {
                            float skillChargeSpeedBonus = argStatus.GetLevelStatus(StatusType.SkillChargeSpeed, argLevel);
                            float skillCoolBonus = NOptionStat.GetOption(STAT_OPTION.HERO_SKILL_COOLTIME);

                            NUnitOptionStat unitOptionStat = NOptionStat.GetUnitOption(unit.Id);
                            if (unitOptionStat != null)
                            {
                                // The flat per-unit reduction is subtracted before the rate-based
                                // reduction below.
                                cool -= unitOptionStat.GetOption(STAT_OPTION.UNIT_SKILL_COOLTIME_ADD);
                                skillCoolBonus += unitOptionStat.GetOption(STAT_OPTION.UNIT_SKILL_COOLTIME);
                                spendMana *= 1f + unitOptionStat.GetOption(STAT_OPTION.UNIT_SKILL_MP);
                            }

                            skillChargeSpeedBonus *= 1f + skillCoolBonus;
                            // Example: cool 10, charge speed 1.2 and skillCoolBonus 0.1 give 1.32,
                            // so 10 − 10 × 0.32 = 6.8. The result never drops below 0.1.
                            cool = Mathf.Max(0.1f, cool - (cool * (skillChargeSpeedBonus - 1f)));
                            // Example: 45 mana with a 0.1 MP option gives 49.5, which is floored
                            // to 49.
                            mana = Mathf.FloorToInt(spendMana);
                        }
                    }
                }
            }

            SetSkillDesc(mana, cool, desc);
        }

        /// <summary>
        /// Returns argText unchanged unless the description is a spawn spell. In that case the
        /// spawned unit's guard attack rate (×100) and guard duration are inserted, at a level
        /// capped by that unit's MaxLvChar.
        /// </summary>
        string GetSkillDescription(string argText, SkillDescription argSkillDesc, int argLevel)
        {
            if (argSkillDesc == null)
            {
                return argText;
            }

            string lastDesc = argText;

            if (argSkillDesc.IsSpawnSpell == true)
            {
                UnitStatus spawnUnitStatus = UnitStatus.GetTableData(argSkillDesc.SpawnUnitIdOfSpawnSpell);
                if (spawnUnitStatus != null)
                {
                    int guardLevel = Mathf.Min(spawnUnitStatus.MaxLvChar, argLevel);
                    lastDesc = StatusType.GuardAttackRate.CreateDescription(spawnUnitStatus.GetLevelStatus(StatusType.GuardAttackRate, guardLevel) * 100f, lastDesc);
                    lastDesc = StatusType.GuardDuration.CreateDescription(spawnUnitStatus.GetLevelStatus(StatusType.GuardDuration, guardLevel), lastDesc);
                }
            }

            return lastDesc;
        }

        /// <summary>
        /// Rebuilds the skill tabs in the order active, default skills, passive skills, then the
        /// artifact. The first tab that is actually added becomes the selected one. Writing
        /// selectedTab reaches OnSelectedSkillTab through the observer that Start adds.
        /// </summary>
        void ListSkills(UnitSkillDescription argSkillDesc, NArtifact argArtifact)
        {
            if (m_uiSkillTabMaker == null)
            {
                return;
            }

            m_uiSkillTabMaker.ClearChildren();

            // Cleared before any tab is added, so if nothing is added no stale selection from the
            // previous unit remains.
            UIUnitDetailSkillTab.selectedTab.value = string.Empty;

            bool needSelect = true;
            if (argSkillDesc != null)
            {
                if (AddSkillTab(argSkillDesc.GetActiveData(), needSelect))
                {
                    needSelect = false;
                }

                if (argSkillDesc.DefaultDescMap != null)
                {
                    for (int i = 0, count = argSkillDesc.DefaultDescMap.Count; i < count; ++i)
                    {
                        if (AddSkillTab(argSkillDesc.GetDefaultData(i), needSelect))
                        {
                            if (needSelect)
                            {
                                needSelect = false;
                            }
                        }
                    }
                }

                if (argSkillDesc.PassiveDescMap != null)
                {
                    for (int i = 0, count = argSkillDesc.PassiveDescMap.Count; i < count; ++i)
                    {
                        if (AddSkillTab(argSkillDesc.GetPassiveData(i), needSelect))
                        {
                            if (needSelect)
                            {
                                needSelect = false;
                            }
                        }
                    }
                }
            }

            if (argArtifact != null)
            {
                if (AddSkillTab(argArtifact, needSelect))
                {
                    if (needSelect)
                    {
                        needSelect = false;
                    }
                }
            }

            if (needSelect)
            {
                UIUnitDetailSkillTab.selectedTab.value = string.Empty;
            }
        }

        /// <summary>
        /// Skills without an icon are skipped and return false, so the next candidate can take the
        /// selection. When the maker is missing no tab is built, but true is still returned.
        /// </summary>
        bool AddSkillTab(UnitSkill argSkillData, bool argSelect)
        {
            if (argSkillData == null || string.IsNullOrEmpty(argSkillData.SkillIcon))
            {
                return false;
            }

            if (m_uiSkillTabMaker != null)
            {
                UIUnitDetailSkillTab tab = m_uiSkillTabMaker.CreateChild();
                if (tab != null)
                {
                    tab.Initialize(argSkillData);
                }
            }

            if (argSelect)
            {
                UIUnitDetailSkillTab.selectedTab.value = argSkillData.Id;
            }

            return true;
        }

        bool AddSkillTab(NArtifact argArtifact, bool argSelect)
        {
            if (argArtifact == null || string.IsNullOrEmpty(argArtifact.icon))
            {
                return false;
            }

            if (m_uiSkillTabMaker != null)
            {
                UIUnitDetailSkillTab tab = m_uiSkillTabMaker.CreateChild();
                if (tab != null)
                {
                    tab.Initialize(argArtifact);
                }
            }

            if (argSelect)
            {
                // The sentinel name that SetSkillDescription checks to show the artifact
                // description.
                UIUnitDetailSkillTab.selectedTab.value = "ARTIFACT";
            }

            return true;
        }

        //
        // on screen event method.
        //
        bool TryLevelUp()
        {
            // Used as the hold-to-repeat action; returns true when the level-up request gives back
            // a result.
            return NHeroManager.ReqLevelUpUserUnit(currentUnitID.value) != null;
        }

        public void OnClickBuy()
        {
            // Buys into the selected slot only when that slot is empty; otherwise buys without
            // naming a slot.
            if (NHeroManager.IsEmptySlot(UIUnitSlotItem.selectedSlotInfo))
            {
                NHeroManager.ReqBuyUserUnit(currentUnitID.value, UIUnitSlotItem.selectedSlotInfo);
            }
            else
            {
                NHeroManager.ReqBuyUserUnit(currentUnitID.value);
            }
        }

        public void OnClickLevelUp()
        {
            NHeroManager.ReqLevelUpUserUnit(currentUnitID.value);
        }

        /// <summary>
        /// Toggles the class info panel, which is opened for the current unit's group.
        /// </summary>
        public void OnClickClassInfo()
        {
            if (m_uiClassInfo == null)
            {
                return;
            }

            if (m_uiClassInfo.isOpend == true)
            {
                m_uiClassInfo.Close();
            }
            else
            {
                Unit unit = Unit.GetTableData(currentUnitID.value);
                if (unit != null)
                {
                    m_uiClassInfo.Open(unit.groupID);
                }
            }
        }

        /// <summary>
        /// Handles an equipment slot click. For an unowned unit it raises onNotBuyUnit. An empty
        /// slot opens the item selector filtered to that slot's type, and a filled slot opens the
        /// item's detail.
        /// </summary>
        public void OnClickEquipItem(int argIndex)
        {
            int unitID = currentUnitID.value;

            UserUnit unit = NHeroManager.GetUserUnit(unitID);
            if (unit == null)
            {
                NHeroManager.onNotBuyUnit.Call(unitID);
                return;
            }

            string itemID = unit.GetEquipItem(argIndex);
            if (string.IsNullOrEmpty(itemID) == true)
            {
                // Captures the local unitID, so the equip request targets the unit shown at click
                // time even if the popup moves on to another unit before an item is chosen.
                EventEx.On<string> callback = (string argUniqueID) =>
                {
                    NItemManager.ReqEquipItem(argUniqueID, unitID);
                };

                List<EQUIP_TYPE> types = new List<EQUIP_TYPE>();

                // Without table data the type list stays empty when it is passed to the selector.
                Unit data = Unit.GetTableData(unitID);
                if (data != null)
                {
                    types.Add(data.GetEquipType(argIndex));
                }

                UIItemSelect.RequestOpen(new ItemSelectData(types, callback));
            }
            else
            {
                UIItemDetail.RequestOpen(itemID);
            }
        }

        /// <summary>
        /// Closes the class panel before switching and reopens it after Open has updated
        /// currentUnitID, so the panel shows the new unit's group.
        /// </summary>
        public void OnClickNextUnit()
        {
            bool reopenClassInfo = false;
            if (m_uiClassInfo != null && m_uiClassInfo.isOpend == true)
            {
                reopenClassInfo = true;
                m_uiClassInfo.Close();
            }

            UIHeroList list = UIHeroList.GetPopup();
            if (list != null)
            {
                Open(list.GetNextUnit(currentUnitID.value));
                PlaySoundOpen();
            }

            if (reopenClassInfo == true)
            {
                OnClickClassInfo();
            }
        }

        /// <summary>
        /// Same as OnClickNextUnit, stepping to the previous unit in the hero list.
        /// </summary>
        public void OnClickPrevUnit()
        {
            bool reopenClassInfo = false;
            if (m_uiClassInfo != null && m_uiClassInfo.isOpend == true)
            {
                reopenClassInfo = true;
                m_uiClassInfo.Close();
            }

            UIHeroList list = UIHeroList.GetPopup();
            if (list != null)
            {
                Open(list.GetPrevUnit(currentUnitID.value));
                PlaySoundOpen();
            }

            if (reopenClassInfo == true)
            {
                OnClickClassInfo();
            }
        }

        /// <summary>
        /// An unowned unit raises onNotBuyUnit. Otherwise the card ID comes from statusData and is
        /// sent either to the onAskCardLevelUp handlers or straight to the upgrade request.
        /// </summary>
        public void OnClickUpgradeCard()
        {
            int unitID = currentUnitID.value;

            UserUnit unit = NHeroManager.GetUserUnit(unitID);
            if (unit == null)
            {
                NHeroManager.onNotBuyUnit.Call(unitID);
                return;
            }

            Unit unitData = Unit.GetTableData(unitID);
            if (unitData != null && unitData.statusData != null)
            {
                if (onAskCardLevelUp.isEmpty == true)
                {
                    NSkillManager.ReqUpgradeUnitCard(unitData.statusData.CardtID);
                }
                else
                {
                    onAskCardLevelUp.Call(unitData.statusData.CardtID);
                }
            }
        }

        //
        // event method.
        // 

        void OnBuyUnit(UserUnit argUnit)
        {
            // Refreshes only while open and only for the unit on screen.
            if (isOpend == false)
            {
                return;
            }

            if (argUnit == null || argUnit.unitID != currentUnitID.value)
            {
                return;
            }

            Initialize(argUnit);
        }

        /// <summary>
        /// Same guards as OnBuyUnit. It re-runs the owned-unit Initialize so the price, stats and
        /// skills match the new level.
        /// </summary>
        void OnUnitLevelUp(UserUnit argUnit)
        {
            if (isOpend == false)
            {
                return;
            }

            if (argUnit == null || argUnit.unitID != currentUnitID.value)
            {
                return;
            }

            Initialize(argUnit);
        }

        /// <summary>
        /// Resolves the level the same way Initialize(Unit) does: the owned unit's level, else the
        /// level of the owned group member, else 1. This keeps the skill text in line with the
        /// stats.
        /// </summary>
        void OnSelectedSkillTab(string argSkillName)
        {
            int unitLevel = 1;

            UserUnit userUnit = NHeroManager.GetUserUnit(currentUnitID.value);
            if (userUnit != null)
            {
                unitLevel = userUnit.level;
            }
            else
            {
                Unit unit = Unit.GetTableData(currentUnitID.value);
                if (unit != null)
                {
                    UserUnit existingUnit = NHeroManager.GetUserUnitGroup(unit.groupID);
                    if (existingUnit != null)
                    {
                        unitLevel = existingUnit.level;
                    }
                }

            }

            SetSkillDescription(argSkillName, UnitStatus.GetTableData(currentUnitID.value), unitLevel);
        }

        /// <summary>
        /// Reopens when the change is within the current unit's group, so the buttons and stats
        /// reflect the new ownership.
        /// </summary>
        void OnUnitClassChanged(UserUnit argUserUnit, int argPrevID)
        {
            if (argUserUnit == null)
            {
                return;
            }

            Unit newUnit = Unit.GetTableData(argUserUnit.unitID);
            Unit currentUnit = Unit.GetTableData(currentUnitID.value);
            if (newUnit != null && currentUnit != null && newUnit.groupID == currentUnit.groupID)
            {
                Open(currentUnitID.value);
            }
        }

        /// <summary>
        /// Updates the card panel only when the card's unit group includes the unit on screen.
        /// </summary>
        void OnUnitCardChanged(UserUnitCard argUserUnitCard)
        {
            if (argUserUnitCard == null)
            {
                return;
            }

            NArtifact cardData = NArtifact.GetTableData(argUserUnitCard.artifactID);
            if (cardData == null)
            {
                return;
            }

            List<int> unitIDs = Unit.GetUnitsInGroup(cardData.unitGroupID);
            if (unitIDs == null || unitIDs.Contains(currentUnitID.value) == false)
            {
                return;
            }

            SetUserUnitCard(argUserUnitCard, cardData);
        }

        void OnUnitCardLevelUp(UserUnitCard argUserUnitCard)
        {
            OnUnitCardChanged(argUserUnitCard);
        }

        /// <summary>
        /// Recomputes the stats and the selected tab's description for the current unit. The level
        /// comes from the owned unit or defaults to 1, with no group lookup.
        /// </summary>
        void OnUnitOptionStat(int argUnitID, STAT_OPTION argOption, float argValue)
        {
            if (argUnitID != currentUnitID.value)
            {
                return;
            }

            UserUnit unit = NHeroManager.GetUserUnit(argUnitID);
            int level = 1;
            if (unit != null)
            {
                level = unit.level;
            }

            SetUnitStatus(Unit.GetTableData(argUnitID), level);
            SetSkillDescription(UIUnitDetailSkillTab.selectedTab.value, UnitStatus.GetTableData(argUnitID), level);
        }

        /// <summary>
        /// Removes each handler Start adds; any subscription added to Start needs a matching Delete
        /// here.
        /// </summary>
        protected override void OnDestroy()
        {
            NHeroManager.onBuyUnit.Delete(OnBuyUnit);
            UserUnit.onLevelUp.Delete(OnUnitLevelUp);
            UserUnit.onClassChange.Delete(OnUnitClassChanged);
            UserUnitCard.onChanged.Delete(OnUnitCardChanged);
            UserUnitCard.onCardLevelUp.Delete(OnUnitCardLevelUp);

            NUnitOptionStat.onUnitOption.Delete(OnUnitOptionStat);

            UIUnitDetailSkillTab.selectedTab.DelObserver(OnSelectedSkillTab);

            base.OnDestroy();
        }

        // Use this for initialization
        void Start()
        {
            // Holding the level-up button repeats TryLevelUp.
            if (m_btnLevelUp != null)
            {
                m_btnLevelUp.SetKeepPressingAction(TryLevelUp);
            }

            NHeroManager.onBuyUnit.Add(OnBuyUnit);
            UserUnit.onLevelUp.Add(OnUnitLevelUp);
            UserUnit.onClassChange.Add(OnUnitClassChanged);
            UserUnitCard.onChanged.Add(OnUnitCardChanged);
            UserUnitCard.onCardLevelUp.Add(OnUnitCardLevelUp);

            NUnitOptionStat.onUnitOption.Add(OnUnitOptionStat);

            UIUnitDetailSkillTab.selectedTab.AddObserver(OnSelectedSkillTab, false);

            // Starts hidden, which also sets currentUnitID to 0.
            CloseSilently();
        }

        /// <summary>
        /// A null card hides the upgrade panel and returns 0. Otherwise it shows the card icon and
        /// fills the panel from the player's copy of the card, returning its level.
        /// </summary>
        int SetUnitCard(NArtifact argUnitCard)
        {
            if (argUnitCard == null)
            {
                m_objUpgrade.SafeSetActive(false);
                return 0;
            }

            m_objUpgrade.SafeSetActive(true);
            if (m_imgUnitCard != null)
            {
                m_imgUnitCard.sprite = NResourceManager.LoadSprite(ResourceCategoryType.IconPassiveSkill, argUnitCard.icon);
            }

            UserUnitCard userCard = NSkillManager.GetUserUnitCards(argUnitCard.Id);
            return SetUserUnitCard(userCard, argUnitCard);
        }

        /// <summary>
        /// Without a player card, the level and amount are 0. The prices for level + 1 are read,
        /// the UNIT_CARD entry is taken out as the slider maximum, and the remaining prices go to
        /// the price widgets by index. Example: [gold 500, UNIT_CARD 20] with amount 7 gives slider
        /// 7/20, text "7/20" and gold 500 in the first widget.
        /// </summary>
        int SetUserUnitCard(UserUnitCard argUserUnitCard, NArtifact argCardData)
        {
            int level = 0;
            int amount = 0;
            if (argUserUnitCard != null)
            {
                level = argUserUnitCard.level;
                amount = argUserUnitCard.amount;
            }

            int maxAmount = 0;
            List<CurrencyAmount> prices = null;
            if (argCardData != null)
            {
                prices = argCardData.GetUpgradePrices(level + 1);

                for (int i = 0, iMax = prices.Count; i < iMax; ++i)
                {
                    if (prices[i].type == CURRENCY.UNIT_CARD)
                    {
                        maxAmount = (int)prices[i].amount;
                        prices.RemoveAt(i);
                        break;
                    }
                }
            }

            if (m_uiUpgradePrices != null)
            {
                for (int i = 0, iMax = m_uiUpgradePrices.Length; i < iMax; ++i)
                {
                    if (m_uiUpgradePrices[i] == null)
                    {
                        continue;
                    }

                    m_uiUpgradePrices[i].SetAmount(prices.SafeGetAt(i));
                }
            }

            if (m_sliderCardAmount != null)
            {
                m_sliderCardAmount.maxValue = maxAmount;
                m_sliderCardAmount.value = amount;
            }

            if (m_txtCardAmount != null)
            {
                m_txtCardAmount.text = string.Format("{0}/{1}", amount, maxAmount);
            }

            return level;
        }

        /// <summary>
        /// Picks a deck slot for the unit: the slot of the owned group member, else the first empty
        /// slot, else slot 0. It then opens the hero list and this popup. An ID of 0, a missing
        /// table row or a missing deck opens nothing.
        /// </summary>
        public static void OpenUnitDetail(int argUnitID)
        {
            if (argUnitID == 0)
            {
                return;
            }

            Unit unitData = Unit.GetTableData(argUnitID);
            if (unitData == null)
            {
                return;
            }

            DECK_TYPE deckType = unitData.GetUnitDeckType();
            UserDeck userDeck = NHeroManager.GetUserDeck(deckType);
            if (userDeck == null)
            {
                return;
            }

            int existingUnitID = 0;
            UserUnit existingUnit = NHeroManager.GetUserUnitGroup(unitData.groupID);
            if (existingUnit != null)
            {
                existingUnitID = existingUnit.unitID;
            }

            int index = userDeck.GetMemberIndex(existingUnitID);
            if (index < 0)
            {
                index = userDeck.GetEmptyIndex();
            }

            if (index < 0)
            {
                index = 0;
            }

            // The selected slot is stored before both requests, so the hero list and OnClickBuy
            // see it.
            SlotInfo selectedSlot = new SlotInfo(index, deckType);
            UIUnitSlotItem.selectedSlot.value = selectedSlot;
            UIHeroList.RequestOpen(selectedSlot);
            UIUnitDetail.RequestOpen(argUnitID);
        }
    }
}
