/*
 * Serves as the abstract base for player units driven by outside events. On spawn it subscribes to
 * unit level-up, stage start and exit, and two stat-option events, then replays this unit's
 * existing per-unit options. On despawn it unsubscribes the same five handlers. Both stage start
 * and stage exit reset state. Subclasses override OnStatOption for global options, while
 * OnUnitStatOption maps per-unit options onto statuses.
 */
using ObvaTro;
using UnityEngine;

namespace FenbeTia
{
    public abstract class NUnitPlayer : NUnitObject
    {
        #region Constructors

        protected NUnitPlayer()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Example: a base cooldown of 10 with a UNIT_SKILL_COOLTIME_ADD of 2 gives 8; with no unit
        /// option the base value is returned as is.
        /// </summary>
        public override float ActiveSkillCooltime
        {
            get
            {
                var activeSkillCoolTime = base.ActiveSkillCooltime;
                var unitOption          = NOptionStat.GetUnitOption(OriginalUnitId);
                if (unitOption != null)
                {
                    activeSkillCoolTime -= unitOption.GetOption(STAT_OPTION.UNIT_SKILL_COOLTIME_ADD);
                }

                return activeSkillCoolTime;
            }
        }

        #endregion

        #region NObject

        public override void OnSpawn(Vector3 position, Vector3 forward, SkillExecutionInfo info, int degree)
        {
            base.OnSpawn(position, forward, info, degree);

            UserUnit.onLevelUp.Add(OnUnitLevelUp);
            NGameController.onStartStage.Add(OnStartStage);
            NGameController.onExitStage.Add(OnExitStage);
            NOptionStat.onOption.Add(OnStatOption);
            NUnitOptionStat.onUnitOption.Add(OnUnitStatOption);

            // Replays options already stored for this unit so that values set before spawning take
            // effect.
            var option = NOptionStat.GetUnitOption(OriginalUnitId);
            if (option != null)
            {
                var e = option.options.GetEnumerator();
                while (e.MoveNext())
                {
                    // Each entry goes through the virtual OnUnitStatOption, so subclass overrides
                    // also see the replay.
                    OnUnitStatOption(OriginalUnitId, e.Current.Key, e.Current.Value);
                }
            }
        }

        /// <summary>
        /// Removes exactly the five handlers added in OnSpawn.
        /// </summary>
        public override void OnDespawn(bool despawnedBySkill = false, float gainedManaPercent = 0)
        {
            base.OnDespawn(despawnedBySkill, gainedManaPercent);

            UserUnit.onLevelUp.Delete(OnUnitLevelUp);
            NGameController.onStartStage.Delete(OnStartStage);
            NGameController.onExitStage.Delete(OnExitStage);
            NOptionStat.onOption.Delete(OnStatOption);
            NUnitOptionStat.onUnitOption.Delete(OnUnitStatOption);
        }

        protected virtual void OnStartStage(IStageData argStage, int argStageNo)
        {
            ResetState();
        }

        protected virtual void OnExitStage(IStageData argStage)
        {
            ResetState();
        }

        /// <summary>
        /// Reads the current global value of the option and routes it through the virtual
        /// OnStatOption, where subclasses such as the hero apply it.
        /// </summary>
        protected void InitStatOption(STAT_OPTION argOption)
        {
            OnStatOption(argOption, NOptionStat.GetOption(argOption));
        }

        /// <summary>
        /// Ignores null and level-ups of any other unit id.
        /// </summary>
        private void OnUnitLevelUp(UserUnit argUserUnit)
        {
            if (argUserUnit == null || argUserUnit.unitID != OriginalUnitId)
            {
                return;
            }

            SetUnitLevel(argUserUnit.level);
        }

        /// <summary>
        /// Empty here; only subclass overrides apply global options.
        /// </summary>
        protected virtual void OnStatOption(STAT_OPTION argOption, float argValue)
        {
            // 영웅, 환생 옵션 (유닛 방생 옵션 제외)
        }

        /// <summary>
        /// Options for other unit ids are ignored, and options not listed in the switch have no
        /// effect.
        /// </summary>
        protected virtual void OnUnitStatOption(int argUnitID, STAT_OPTION argOption, float argValue)
        {
            // 유닛 전용 옵션
            if (OriginalUnitId != argUnitID)
            {
                return;
            }

            // argValue is not passed on; ApplyUnitStatOptionToStatus is given only the option and
            // target status. The two _ADD options pass false; the rest pass true.
            switch (argOption)
            {
                case STAT_OPTION.UNIT_DAMAGE:
                    ApplyUnitStatOptionToStatus(STAT_OPTION.UNIT_DAMAGE, StatusType.PhysicalDamage, true);
                    break;
                case STAT_OPTION.UNIT_ATTACK_SPEED:
                    ApplyUnitStatOptionToStatus(STAT_OPTION.UNIT_ATTACK_SPEED, StatusType.AttackSpeed, true);
                    break;
                case STAT_OPTION.UNIT_CRITICAL_RATE:
                    ApplyUnitStatOptionToStatus(STAT_OPTION.UNIT_CRITICAL_RATE, StatusType.CriticalChance, true);
                    break;
                case STAT_OPTION.UNIT_SKILL_COOLTIME:
                    ApplyUnitStatOptionToStatus(STAT_OPTION.UNIT_SKILL_COOLTIME, StatusType.SkillChargeSpeed, true);
                    break;
                case STAT_OPTION.UNIT_SKILL_MP:
                    ApplyUnitStatOptionToStatus(STAT_OPTION.UNIT_SKILL_MP, StatusType.Skill1_Mana, true);
                    break;
                case STAT_OPTION.UNIT_SKILL_HP:
                    ApplyUnitStatOptionToStatus(STAT_OPTION.UNIT_SKILL_HP, StatusType.MaxHp, true);
                    break;
                case STAT_OPTION.UNIT_DAMAGE_ADD:
                    ApplyUnitStatOptionToStatus(STAT_OPTION.UNIT_DAMAGE_ADD, StatusType.PhysicalDamage, false);
                    break;
                case STAT_OPTION.UNIT_HP_ADD:
                    ApplyUnitStatOptionToStatus(STAT_OPTION.UNIT_HP_ADD, StatusType.MaxHp, false);
                    break;
            }
        }

        #endregion
    }
}
