/*
 * Runs a summoned guard whose HP drains steadily over its guard duration and whose physical damage
 * comes from its summoner's physical damage scaled by the guard's own attack rate. SetSummoner has
 * to run first: it applies the summon stat options, works out the per-second drain and its start
 * tick, and captures the summoner's damage. Each fixed update then drains HP for the elapsed
 * ticks, updates crowd control and buffs, and picks a move state (stay, chase, confused, idle at
 * spawn, or return to spawn). It then tries a passive action before a default one. On death it
 * plays a disappear effect and despawns itself.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace FenbeTia
{
    public class NUnitGuard : NUnitObject
    {
        /// <summary>
        /// Tick at which HP drain was last applied; UpdateGuardDuration measures elapsed time from
        /// it and then moves it up to the current tick.
        /// </summary>
        private int   m_iHpReducedTick;
        /// <summary>
        /// HP removed per second, MaxHp / GuardDuration; left unchanged by SetSummoner when the
        /// duration is not positive.
        /// </summary>
        private float m_fHpReducePerSec;
        /// <summary>
        /// Summoner's physical damage as read once in SetSummoner; stays at its previous value when
        /// no summoner is given.
        /// </summary>
        private float m_fSummonerPhysicalDamage;


        #region Public Methods

        /// <summary>
        /// The stat options are applied before GuardDuration and MaxHp are read, so a duration
        /// option changes the drain rate computed below.
        /// </summary>
        public void SetSummoner(NUnitObject argSummoner)
        {
            // 수비대에게 옵션을 적용합니다.
            ApplyStatOptionToStatus(STAT_OPTION.SUMMONS_DAMAGE, StatusType.PhysicalDamage, true);
            ApplyStatOptionToStatus(STAT_OPTION.SUMMONS_DAMAGE_ADD, StatusType.PhysicalDamage, false);
            ApplyStatOptionToStatus(STAT_OPTION.SUMMONS_DURATION, StatusType.GuardDuration, true);
            ApplyStatOptionToStatus(STAT_OPTION.SUMMONS_CRITICAL, StatusType.CriticalChance, false);
            // 지속시간(HP)을 계산합니다.
            var duration = GetStatusValue(StatusType.GuardDuration);
            // Skipping non-positive durations avoids dividing by zero.
            if (duration > 0)
            {
                var hp = GetStatusValue(StatusType.MaxHp);
                // Example: MaxHp 300 with GuardDuration 10 gives 30 HP per second, so a full guard
                // is drained over 10 seconds.
                m_fHpReducePerSec = hp / duration;
                // Starting the clock here means no drain is charged for time before the guard was
                // set up.
                m_iHpReducedTick = NGameController.GameControlTick;
            }

            // 공격력을 계산합니다.
            if (argSummoner != null)
            {
                // Stored as a plain value, so later changes to the summoner's damage are not seen
                // by the guard.
                m_fSummonerPhysicalDamage = argSummoner.GetStatusValue(StatusType.PhysicalDamage);
            }
        }

        #endregion

        /// <summary>
        /// Drains HP in proportion to the ticks elapsed since the last drain, so the total removed
        /// does not depend on how often this runs.
        /// </summary>
        private void UpdateGuardDuration()
        {
            if (IsDeadOrDespawned)
            {
                return;
            }

            var currentTick = NGameController.GameControlTick;
            // Stops a second drain in the same tick, and stops a stored tick ahead of the clock
            // from producing a positive, healing diff.
            if (m_iHpReducedTick >= currentTick)
            {
                return;
            }

            // Example: 30 HP per second over ticks worth 0.5 seconds gives a diffHp of -15.
            var diffHp = -m_fHpReducePerSec * NGameController.GetTimeFromTick(currentTick - m_iHpReducedTick);
            UpdateHp(diffHp);
            m_iHpReducedTick = currentTick;
        }

        /// <summary>
        /// Example: summoner damage 200 and GuardAttackRate 0.5 give 100. The inner call asks for
        /// GuardAttackRate, which takes the StatusSystem branch, so it does not recurse again.
        /// </summary>
        public override float GetStatusValue(StatusType type)
        {
            if (type == StatusType.PhysicalDamage)
            {
                return m_fSummonerPhysicalDamage * GetStatusValue(StatusType.GuardAttackRate);
            }

            return StatusSystem.GetValue(type);
        }

        /// <summary>
        /// Same derivation for base values, using the base GuardAttackRate with the same stored
        /// summoner damage.
        /// </summary>
        public override float GetBaseStatusValue(StatusType type)
        {
            if (type == StatusType.PhysicalDamage)
            {
                return m_fSummonerPhysicalDamage * GetBaseStatusValue(StatusType.GuardAttackRate);
            }

            return StatusSystem.GetBaseValue(type);
        }

        protected override float ApplyNewDamageBonus(float argOriginal)
        {
            return NOptionStat.ApplyMultiplyOption(argOriginal, STAT_OPTION.SUMMONS_DAMAGE);
        }

        #region Protected Methods

        /// <summary>
        /// Move goes through SetAnimationMoveType; every other state plays the animation for the
        /// state itself.
        /// </summary>
        public override void SetStateAndAnimation(BasicStateType stateType)
        {
            SetState(stateType);

            if (stateType == BasicStateType.Move)
            {
                SetAnimationMoveType(true);
            }
            else
            {
                SetAnimation(stateType);
            }
        }

        /// <summary>
        /// Throttles target searches: it refreshes only once the tick reaches the scheduled tick,
        /// then schedules the next refresh UpdateUnitInfoIntervalSeconds ahead.
        /// </summary>
        protected override void FixedUpdateOnEachSomeTicks()
        {
            if (NGameController.GameControlTick < UpdateUnitInfoTickCount)
            {
                return;
            }

            UpdateCurrentTarget();

            // 다음에 UpdateUnitInfo() 함수가 실행될 때의 GameControlTick을 얻어옵니다.
            UpdateUnitInfoTickCount = NGameController.GetGameControlTick(UpdateUnitInfoIntervalSeconds);
        }

        protected override void OnFixedUpdate()
        {
            base.OnFixedUpdate();

            // Drain runs every fixed update before any early return below, so HP drops even while
            // the guard is stunned or acting.
            UpdateGuardDuration();

            // 군중제어 상태를 갱신합니다.
            CrowdControlSystem.OnFixedUpdate();

            // 버프제어 상태를 갱신합니다.
            BuffSystem.OnFixedUpdate();

            UpdateFoward();

            // True keeps the current move state and only does the throttled target refresh; false
            // chooses a new move state below.
            var updateMoveState = MoveSystem.ValidateState();

            //군중제어에 의해 멈춰있어야 하는지 확인합니다. 스킬 사용 중에 군중제어 상태가 해제되면 문제가 생김
            if (IsSelfMovableCrowdControl == false ||
                State                     == BasicStateType.Action ||
                IsInSpawnAction)
            {
                // While the guard cannot move itself, is acting or is in its spawn action, only
                // the existing move state advances and no new action is started.
                if (updateMoveState)
                {
                    MoveSystem.OnUpdateState();
                }

                // 정해진 시간 이내에 스킬을 종료시키기 위해서, LifeEndTick 사용
                if (State == BasicStateType.Action && NGameController.GetExecutionGameControlTick() > SkillSystem.LifeEndTick)
                {
                    // An action running past LifeEndTick is cut short by trying the default
                    // action.
                    TryExecuteDefaultAction();
                }

                return;
            }

            // 이동 대기 시간이 남아있으면 이동하지 않는다.
            if (updateMoveState)
            {
                FixedUpdateOnEachSomeTicks();
            }
            else
            {
                // Choosing a new move state forces an immediate target refresh and restarts the
                // throttle schedule.
                UpdateCurrentTarget();

                UpdateUnitInfoTickCount = NGameController.GetGameControlTick(UpdateUnitInfoIntervalSeconds);

                // Priority: target in attack range → stay; predicted target in sight → chase;
                // confused → wander; inside spawn area → idle; otherwise → walk back to spawn
                // position.
                if (IsTargetInAttackRange)
                {
                    MoveSystem.TryChangeState(MoveStateType.Stay, null);
                }
                else if (IsPredictedTargetInSightRange)
                {
                    MoveSystem.TryChangeState(MoveStateType.Target, CurrentTarget);

                    SetStateAndAnimation(BasicStateType.Move);
                }
                else if (IsConfusedCrowdControl)
                {
                    MoveSystem.TryChangeState(MoveStateType.Confused, null);

                    SetStateAndAnimation(BasicStateType.Move);
                }
                else if (isInSpawnArea)
                {
                    MoveSystem.TryChangeState(MoveStateType.Stay, null);

                    SetStateAndAnimation(BasicStateType.Idle);
                }
                else
                {
                    MoveSystem.TryChangeState(MoveStateType.SpawnPosition, null);

                    SetStateAndAnimation(BasicStateType.Move);
                }
            }

            // Reached on every update that gets past the early return, whether the move state was
            // kept or changed.
            MoveSystem.OnUpdateState();

            // 패시브 액션을 실행시키도록 시도합니다.
            if (TryExecutePassiveAction(TriggerEventType.Update) == false)
            {
                // 기본 스킬을 사용하도록 시도합니다.
                TryExecuteDefaultAction();
            }
        }

        /// <summary>
        /// Waits for the base death steps, then the disappear effect, and only then despawns with
        /// despawnedBySkill false.
        /// </summary>
        protected override System.Collections.IEnumerator ProcessDead(bool needWait)
        {
            yield return base.ProcessDead(needWait);

            yield return SceneBase.ReqStartCoroutine(ProcessDisappearDeadEffect(needWait));

            OnDespawn(false);
        }

        /// <summary>
        /// Any state other than Idle, Move and Dead maps to null.
        /// </summary>
        protected override string GetAnimationName(BasicStateType type)
        {
            switch (type)
            {
                case BasicStateType.Idle:
                    return "attackready";

                case BasicStateType.Move:
                    return "walk";

                case BasicStateType.Dead:
                    return "death";
            }

            return null;
        }

        /// <summary>
        /// Puts the guard back to Idle at battle end unless it is already idle.
        /// </summary>
        public override void OnBattleFinished()
        {
            base.OnBattleFinished();

            if (State != BasicStateType.Idle)
            {
                SetStateAndAnimation(BasicStateType.Idle);
            }
        }

        #endregion
}
}
