/*
 * An enemy unit that hurts captains by touching them, drops gold and player experience when it
 * dies in a normal stage, and runs a fixed-tick loop that chooses a movement mode and actions.
 * Trigger entries look up the NAttackObject for each collider through a cache keyed by instance
 * ID. Colliders without one are checked for a captain, which takes physical damage scaled by the
 * body attack rate. ProcessDrop turns unit level and status multipliers into gold and experience,
 * applies bonuses, and reports both through onDropMoney.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ObvaTro;
using UnityEngine;

namespace FenbeTia
{
    public class NUnitEnemy : NUnitObject
    {
        /// <summary>
        /// Gold is reported only when it is above zero, while experience is reported on every drop.
        /// </summary>
        public static ObvaTro.EventEx.Type<CURRENCY, double> onDropMoney;

        /// <summary>
        /// Read once in InitUnitOnce. Zero turns off contact damage in OnTriggerEnter.
        /// </summary>
        private float m_fBodyAttackRate;
        public float BodyAttackRate { get { return m_fBodyAttackRate; } }

        public override void InitUnitOnce(Unit argUnitData, float argModelOffsetY)
        {
            base.InitUnitOnce(argUnitData, argModelOffsetY);

            // If the unit data or its status data is null, the rate keeps its previous value,
            // which is 0 on a new instance.
            if (argUnitData != null && argUnitData.statusData != null)
            {
                m_fBodyAttackRate = argUnitData.statusData.bodyAttackRate;
            }
        }

        /// <summary>
        /// This path receives the attack object directly and passes that object's own collider to
        /// the shared processing.
        /// </summary>
        public override void TriggerAttackObjectEnter_op(NAttackObject attackObject)
        {
            if (IsDeadOrDespawned)
                return;

            if (attackObject != null)
                OnTriggerAttackObjectProcess(attackObject, attackObject.Collider);
        }

        protected override void OnTriggerEnter(Collider other)
        {
            if (IsDeadOrDespawned)
                return;

            // Lookups are cached by collider instance ID, including null results, so GetComponent
            // runs once per collider. A collider cached as null goes on to the captain check.
            int instanceId = other.GetInstanceID();
            NAttackObject collideAttObj = null;
            if (_colliderAttackObjectMap.TryGetValue(instanceId, out collideAttObj) == false)
            {
                collideAttObj = other.gameObject.GetComponent<NAttackObject>();
                _colliderAttackObjectMap[instanceId] = collideAttObj;
            }

            if (collideAttObj != null)
            {
                OnTriggerAttackObjectProcess(collideAttObj, other);
                return;
            }

            // Only a collider carrying NUnitCaptain can take contact damage. Any other collider is
            // ignored.
            NUnitCaptain championUnitObj = other.gameObject.GetComponent<NUnitCaptain>();
            if (championUnitObj != null)
            {
                if (m_fBodyAttackRate != 0)
                {
                    Vector3 thisPos = this.transform.position;
                    SkillSystem.Argument arg = new SkillSystem.Argument()
                    {
                        Actor = this, Targets = new List<NUnitObject>() { championUnitObj }
                        , Position = thisPos, Direction = transform.forward
                        , StatusDataOnBuffActionTime = null, BuffActionMultiplier = 1, AttackSpeedMultiplier = AttackSpeedMultiplier
                        , SkillActionType = SkillActionType.Default, TargetSideTypeFlag = TargetSideTypeFlag.Enemy, TargetObjectTypeFlag = UnitObjectTypeFlag.Captain
                    };
                    // The hit point is the spot on the captain's bounds closest to this enemy's
                    // position.
                    Vector3 targetPos = other.ClosestPointOnBounds(this.transform.position);
                    championUnitObj.OnDamage(BehaviourDescDamage.CreateDamage(DamageType.Physical, StatusType.PhysicalDamage, this.m_fBodyAttackRate, true), targetPos, arg);
                }                
            }
        }

        private void ProcessDrop(NUnitObject argAttackUnit, bool argDrop)
        {
            if (argDrop == false)
                return;

            //-------------------------------------------------------------------------------
            // Gold/Exp

            UnitStatus UnitStatus = unitData.statusData;
            // With no status data, the enemy drops neither gold nor experience.
            if (UnitStatus == null)
            {
                return;
            }

            var gold = NRewardSettings.data.GetDropGold(this.UnitLevel, UnitStatus.dropGoldMult);
            // The gold bonus is keyed by the attacker's OriginalUnitId, or 0 when there is no
            // attacker.
            var dropGold = NOptionStat.ApplyGoldBonus(argAttackUnit != null ? argAttackUnit.OriginalUnitId : 0, gold);
            if (dropGold > 0)
            {
                NGameController.AddDropGold(dropGold);
                onDropMoney.Call(CURRENCY.GOLD, dropGold);
            }

            float exp = NRewardSettings.data.GetRewardExp(this.UnitLevel, UnitStatus.rewardExpMult);
            var dropExp = NOptionStat.ApplyExpBonus(exp);
            // The cast drops the fraction, so 12.7 experience adds 12. The event below receives
            // dropExp as computed.
            NUserManager.AddPlayerExp((int)dropExp);

            onDropMoney.Call(CURRENCY.PLAYER_EXP, dropExp);
        }

        public override void OnDead(NUnitObject attackUnitObj, int attackSpellCardId, bool isDropExp, bool isDeathMotionSkip = false)
        {
            base.OnDead(attackUnitObj, attackSpellCardId, isDropExp, isDeathMotionSkip);

            // The base death handling runs first, and drops happen only in normal stages.
            if (NGameController.isNormalStage)
                ProcessDrop(attackUnitObj, isDropExp);
        }

        public override void SetStateAndAnimation(BasicStateType stateType)
        {
            SetState(stateType);

            if (stateType == BasicStateType.Move)
                SetAnimationMoveType();
            else
                SetAnimation(stateType);
        }

        protected override void FixedUpdateOnEachSomeTicks()
        {
            // This does nothing until GameControlTick reaches UpdateUnitInfoTickCount, then
            // refreshes the target and sets the next run one interval ahead.
            if (NGameController.GameControlTick < UpdateUnitInfoTickCount)
                return;

            UpdateCurrentTarget(false);
            // 살아 있는 동안 한정이라 DeltaTick 보정하지 않음
            UpdateUnitInfoTickCount = NGameController.GetGameControlTick(UpdateUnitInfoIntervalSeconds);
        }

        protected override void OnFixedUpdate()
        {
            base.OnFixedUpdate();
            CrowdControlSystem.OnFixedUpdate();
            BuffSystem.OnFixedUpdate();
            UpdateFoward();

            bool isValidMoveState = MoveSystem.ValidateState();

            if (IsSelfMovableCrowdControl == false || State == BasicStateType.Action || IsInSpawnAction)
            {
                if (isValidMoveState)
                    MoveSystem.OnUpdateState();

                // On this path only the default action is tried once the skill life ends. Passive
                // actions are not tried here.
                if (State == BasicStateType.Action && NGameController.GetExecutionGameControlTick() > SkillSystem.LifeEndTick)
                    TryExecuteDefaultAction();
                return;
            }

            // With a valid move state, target refreshes are throttled through
            // FixedUpdateOnEachSomeTicks.
            if (isValidMoveState)
                FixedUpdateOnEachSomeTicks();
            else
            {
                UpdateCurrentTarget(false);
                // 살아 있는 동안 한정이라 DeltaTick 보정하지 않음
                UpdateUnitInfoTickCount = NGameController.GetGameControlTick(UpdateUnitInfoIntervalSeconds);
                // When the target is in attack range, the move state becomes Stay but the
                // animation state is not changed here.
                if (IsTargetInAttackRange)
                    MoveSystem.TryChangeState(MoveStateType.Stay, null);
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
                else
                {
                    MoveSystem.TryChangeState(MoveStateType.TeamFoward, null);
                    SetStateAndAnimation(BasicStateType.Move);
                }
            }
            MoveSystem.OnUpdateState();

            if (TryExecutePassiveAction(TriggerEventType.Update) == false)
                TryExecuteDefaultAction();
        }

        protected override IEnumerator ProcessDead(bool needWait)
        {
            yield return base.ProcessDead(needWait);

            // Despawn waits for the disappear effect coroutine to finish.
            yield return SceneBase.ReqStartCoroutine(ProcessDisappearDeadEffect(needWait));

            OnDespawn(false);
        }

        protected override string GetAnimationName(BasicStateType type)
        {
            switch (type)
            {
                case BasicStateType.Idle: return "attackready";
                case BasicStateType.Move: return "walk";
                case BasicStateType.Dead: return "death";
            }

            return null;
        }

        public override void OnBattleFinished()
        {
            base.OnBattleFinished();

            if (State != BasicStateType.Idle)
                SetStateAndAnimation(BasicStateType.Idle);
        }
    }
}
