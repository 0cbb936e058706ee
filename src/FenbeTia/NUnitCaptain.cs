/*
 * Player captain that chooses its own movement and actions and takes contact damage from enemies.
 * Each fixed update ticks the crowd-control and buff systems and updates facing. When it is free
 * to act, it picks a move state from range, sight, confusion and spawn area, then tries a passive
 * action or a default action. While an action runs, it waits for the skill's end tick and may
 * redirect toward another enemy when the target is a castle boss. Last, it applies one contact hit
 * per touching enemy, and a global death callback registered in Init and removed in OnDead keeps
 * that record current.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using ObvaTro;

namespace FenbeTia
{
    public class NUnitCaptain : NUnitPlayer
    {
        /// <summary>
        /// Enemies that have already dealt contact damage, keyed by instance ID. Each enemy hits at
        /// most once until its death removes the entry.
        /// </summary>
        Dictionary<int, NUnitObject> attackedUnits = new Dictionary<int, NUnitObject>();

        public override void Init(int argID, int argLayer, TeamSide argTeam, int argUnitLevel)
        {
            base.Init(argID, argLayer, argTeam, argUnitLevel);

            // Subscribes to the death of every unit so that dead enemies leave attackedUnits. The
            // matching Delete is in OnDead.
            NUnitObject.onDead.Add(OnUnitObjectDead);
        }

        private void OnUnitObjectDead(NUnitObject argDead, NUnitObject argAttacker, int argSpellCardID, bool argDropExp)
        {
            attackedUnits.Remove(argDead.GetInstanceID());
        }

        public override void OnDead(NUnitObject attackUnitObj, int attackSpellCardId, bool isDropExp, bool isDeathMotionSkip = false)
        {
            base.OnDead(attackUnitObj, attackSpellCardId, isDropExp, isDeathMotionSkip);

            NUnitObject.onDead.Delete(OnUnitObjectDead);
        }

        //쫄몹에게 타격 당했을 때도 데미지를 입어야함. 체류 bodyAttack으로 실행
        private void CheckEnemy()
        {
            // Enemies are taken from the opposite side: PlayerLeft checks PlayerRight, and any
            // other side checks PlayerLeft.
            TeamSide targetTeam = ((int)TeamSide == (int)TeamSide.PlayerLeft) ? TeamSide.PlayerRight : TeamSide.PlayerLeft;
            List<NUnitObject> unitList = NGameController.GetUnitList(targetTeam);
            for (int i = 0, cntI = unitList.Count; i < cntI; ++i)
            {
                NUnitObject unit = unitList[i];
                // Only Enemy and EnemyBoss units pass, and both are cast to NUnitEnemy below. A
                // zero BodyAttackRate means the enemy deals no contact damage.
                if (unit.UnitObjectType != UnitObjectType.Enemy && unit.UnitObjectType != UnitObjectType.EnemyBoss) continue;
                if (attackedUnits.ContainsKey(unit.GetInstanceID())) continue;
                NUnitEnemy enemy = unit as NUnitEnemy;
                if (enemy.BodyAttackRate == 0) continue;
                // Squared distance is compared with the squared sum of the collider radii. For
                // example, radii 0.5 and 1.0 give 2.25, so centres 1.4 apart (1.96) touch and
                // centres 1.6 apart (2.56) do not.
                float radius = this.ColliderRadius + enemy.ColliderRadius;
                radius *= radius;
                if ((this.Position - enemy.Position).sqrMagnitude > radius) continue;
                // The captain is both the actor and the only target, so the enemy's body attack
                // damages the captain itself.
                SkillSystem.Argument skillArg = new SkillSystem.Argument()
                {
                    Actor = this,
                    Targets = new List<NUnitObject> { this},
                    Position = enemy.Position,
                    Direction = this.transform.forward,
                    StatusDataOnBuffActionTime = null,
                    BuffActionMultiplier = 1,
                    AttackSpeedMultiplier = this.AttackSpeedMultiplier,
                    SkillActionType = SkillActionType.Default,
                    TargetSideTypeFlag = TargetSideTypeFlag.Enemy,
                    TargetObjectTypeFlag = UnitObjectTypeFlag.Captain,
                };

                // The hit point is the point on the collider bounds nearest the captain's own
                // position, which is that position itself when it lies inside the bounds.
                Vector3 position = this.Collider.ClosestPointOnBounds(this.transform.position);
                OnDamage(BehaviourDescDamage.CreateDamage(DamageType.Physical, StatusType.PhysicalDamage, enemy.BodyAttackRate, true), position, skillArg);
                // Recording the enemy stops repeat hits on later ticks while the two stay in
                // contact; the ContainsKey check above keeps Add from seeing a duplicate key.
                attackedUnits.Add(enemy.GetInstanceID(), enemy);
            }
        }

        public override void OnSpawn(Vector3 position, Vector3 forward, SkillExecutionInfo info, int degree)
        {
            base.OnSpawn(position, forward, info, degree);

            InitStatOption(STAT_OPTION.CAPTAIN_DAMAGE);
            InitStatOption(STAT_OPTION.CAPTAIN_DAMAGE_ADD);
            InitStatOption(STAT_OPTION.CAPTAIN_MAX_HP);
            InitStatOption(STAT_OPTION.CAPTAIN_CRITICAL);
        }

        public override void SetStateAndAnimation(BasicStateType stateType)
        {
            SetState(stateType);

            // Move uses the dedicated move-animation call, while every other state plays its
            // animation by name.
            if(stateType == BasicStateType.Move)
            {
                this.SetAnimationMoveType(true);
            }
            else
            {
                this.SetAnimation(stateType);
            }
        }

        protected override string GetAnimationName(BasicStateType type)
        {
            switch(type)
            {
                case BasicStateType.Idle: return "attackready";
                case BasicStateType.Move: return "walk";
                case BasicStateType.Dead: return "death";
            }

            return null;
        }
        
        protected override void FixedUpdateOnEachSomeTicks()
        {
            // Refreshes the target only once the stored due tick is reached, then schedules the
            // next refresh one interval ahead.
            if (NGameController.GameControlTick < this.UpdateUnitInfoTickCount)
            {
                return;
            }

            UpdateCurrentTarget();
            this.UpdateUnitInfoTickCount = NGameController.GetGameControlTick(UpdateUnitInfoIntervalSeconds);
        }

        /// <summary>
        /// Reusable five-second aiming crowd control, applied when redirecting away from a castle
        /// boss. m_skillArgAiming is shared between uses and only its Actor is changed.
        /// </summary>
        BehaviourDescCrowdControl m_descAiming = new BehaviourDescCrowdControl()
        {
            Desc = new CrowdControlDescAiming() { DurationSeconds = 5 }
        };

        SkillSystem.Argument m_skillArgAiming = new SkillSystem.Argument();

        /// <summary>
        /// Target remembered when an action ends, compared with CurrentTarget at the next action
        /// end.
        /// </summary>
        private NUnitObject m_lastActionTarget = null;

        protected override void OnFixedUpdate()
        {
            base.OnFixedUpdate();

            this.CrowdControlSystem.OnFixedUpdate();
            this.BuffSystem.OnFixedUpdate();

            this.UpdateFoward();

            // When ValidateState passes, only the throttled target refresh runs and the move state
            // is kept. Otherwise the target is refreshed at once and a new move state is chosen
            // below.
            bool isAllowMove = this.MoveSystem.ValidateState();
            // This branch needs movable crowd control, no running action and a finished spawn
            // action. In every other case the branch below only advances movement and handles the
            // end of an action.
            if (this.IsSelfMovableCrowdControl && this.State != BasicStateType.Action && this.IsInSpawnAction == false)
            {
                if (isAllowMove)
                {
                    this.FixedUpdateOnEachSomeTicks();
                }
                else
                {
                    UpdateCurrentTarget();
                    this.UpdateUnitInfoTickCount = NGameController.GetGameControlTick(UpdateUnitInfoIntervalSeconds);


                    // The order sets priority. In attack range it stays. Otherwise it chases a
                    // target predicted to be in sight, wanders while confused, idles inside the
                    // spawn area, or walks back to the spawn position.
                    if (this.IsTargetInAttackRange)
                    {
                        this.MoveSystem.TryChangeState(MoveStateType.Stay);
                    }
                    else if (IsPredictedTargetInSightRange)
                    {
                        this.MoveSystem.TryChangeState(MoveStateType.Target, CurrentTarget);
                        this.SetStateAndAnimation(BasicStateType.Move);
                    }
                    else if (IsConfusedCrowdControl)
                    {
                        this.MoveSystem.TryChangeState(MoveStateType.Confused);
                        this.SetStateAndAnimation(BasicStateType.Move);
                    }
                    else if (this.isInSpawnArea)
                    {
                        this.MoveSystem.TryChangeState(MoveStateType.Stay);
                        this.SetStateAndAnimation(BasicStateType.Idle);
                    }
                    else
                    {
                        this.MoveSystem.TryChangeState(MoveStateType.SpawnPosition);
                        this.SetStateAndAnimation(BasicStateType.Move);
                    }
                }

                this.MoveSystem.OnUpdateState();

                // The default action is tried only when no passive update action fired.
                if (!TryExecutePassiveAction(TriggerEventType.Update))
                {
                    this.TryExecuteDefaultAction();
                }
            }
            else
            {
                if (isAllowMove)
                {
                    this.MoveSystem.OnUpdateState();
                }

                // Once the running skill's life end tick has passed, the captain chooses its next
                // step while still in the Action state.
                if (this.State == BasicStateType.Action && NGameController.GetExecutionGameControlTick() > this.SkillSystem.LifeEndTick)
                {
                    NUnitObject resultTarget = null;
                    // Redirecting is considered only when the same target is still current and is
                    // a castle boss. It then searches for a targetable PlayerRight enemy, passing
                    // the boss's Id.
                    if (m_lastActionTarget == this.CurrentTarget)
                    {
                        NUnitEnemyBoss enemyBoss = m_lastActionTarget as NUnitEnemyBoss;
                        if (enemyBoss != null && enemyBoss.isCastle)
                        {
                            resultTarget = NGameController.FindTargetableUnit(TeamSide.PlayerRight, UnitObjectTypeFlag.Enemy, m_lastActionTarget.Id);
                        }
                    }

                    if(resultTarget != null)
                    {
                        // The found unit becomes the aiming actor before the crowd control is
                        // added. The captain then moves toward that unit instead of acting again.
                        m_skillArgAiming.Actor = resultTarget;
                        this.AddCrowdControl(m_descAiming, m_skillArgAiming);

                        m_lastActionTarget = resultTarget;
                        this.MoveSystem.TryChangeState(MoveStateType.Target, resultTarget);
                        this.SetStateAndAnimation(BasicStateType.Move);
                    }
                    else
                    {
                        // With no alternative, the current target is remembered and the default
                        // action is tried again.
                        m_lastActionTarget = this.CurrentTarget;
                        this.TryExecuteDefaultAction();
                    }
                }
            }

            // 충돌체크 계산이 꼬이지도 않고, 어차피 여러 번 계산해도 결과가 달라지지 않으므로 마지막에 해줌.
            CheckEnemy();
        }

        protected override void OnStatOption(STAT_OPTION argOption, float argValue)
        {
            base.OnStatOption(argOption, argValue);

            // Damage and max HP pass true, flat damage and critical pass false, and any other
            // option is left to the base call.
            if (argOption == STAT_OPTION.CAPTAIN_DAMAGE)
            {
                ApplyStatOptionToStatus(argOption, argValue, StatusType.PhysicalDamage, true);
            }
            else if (argOption == STAT_OPTION.CAPTAIN_DAMAGE_ADD)
            {
                ApplyStatOptionToStatus(argOption, argValue, StatusType.PhysicalDamage, false);
            }
            else if (argOption == STAT_OPTION.CAPTAIN_MAX_HP)
            {
                ApplyStatOptionToStatus(argOption, argValue, StatusType.MaxHp, true);
            }
            else if (argOption == STAT_OPTION.CAPTAIN_CRITICAL)
            {
                ApplyStatOptionToStatus(argOption, argValue, StatusType.CriticalChance, false);
            }
        }
    }
}
