/*
 * Stationary building unit. It refuses every move request and drops crowd-control types that are
 * flagged as building-immune. Each fixed update ticks its crowd-control and buff systems. Then,
 * only while it can attack, is default-attackable and is idle, it refreshes its target on a tick
 * interval and, once battle has started, tries a passive action and then a default action. On
 * death it disables its child environment object, runs the base death coroutine and the
 * disappear-effect coroutine in turn, and then despawns.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using ObvaTro;

namespace FenbeTia
{

    public class NUnitBuilding : NUnitObject
    {
        private EnvironmentObject _environmentObject = null;
        
        protected override void Awake()
        {
            base.Awake();
            // Looked up once here; it stays null when no child carries the component, and
            // ProcessDead checks for that.
            _environmentObject = GetComponentInChildren<EnvironmentObject>();
        }
        
        public override void SetStateAndAnimation(BasicStateType stateType)
        {
            SetState(stateType);
            SetAnimation(stateType);
        }

        protected override void FixedUpdateOnEachSomeTicks()
        {
            // Target refresh is throttled: after each refresh the next due tick is stored, and
            // between due ticks the current target is kept.
            if (NGameController.GameControlTick >= this.UpdateUnitInfoTickCount)
            {
                UpdateCurrentTarget();
                this.UpdateUnitInfoTickCount = NGameController.GetGameControlTick(UpdateUnitInfoIntervalSeconds);
            }
        }

        protected override void OnFixedUpdate()
        {
            base.OnFixedUpdate();

            this.CrowdControlSystem.OnFixedUpdate();
            this.BuffSystem.OnFixedUpdate();

            // Each of these three early returns skips the target refresh, both actions and the
            // idle animation, while the crowd-control and buff systems above have already ticked.
            if (!CanAttack)
            {
                return;
            }

            if (!this.CrowdControlSystem.State.IsDefaultAttackable)
            {
                return;
            }

            if (State != BasicStateType.Idle)
            {
                return;
            }

            this.FixedUpdateOnEachSomeTicks();

            bool isBattleStarted = NGameController.IsBattleStarted;
            if (isBattleStarted)
            {
                // A passive update trigger takes priority, and the default action is tried only
                // when no passive action fired. If neither fires, or the battle has not started,
                // the idle animation is set again.
                if (TryExecutePassiveAction(TriggerEventType.Update))
                    return;

                if (TryExecuteDefaultAction())
                    return;
            }

            this.SetAnimation(BasicStateType.Idle);
        }

        public override bool MoveTo(Vector3 destination)
        {
            //Do Nothing.
            return false;
        }

        public override bool MoveTowards(Vector3 direction, float speed)
        {
            //Do Nothing.
            return false;
        }

        public override void AddCrowdControl(BehaviourDescCrowdControl desc, SkillSystem.Argument arg)
        {
            CrowdControlDescription ccDesc = desc.Desc;
            // Immune types return before the base class ever receives them.
            if (FenbeTia.CrowdControlSystem.IsImmuneToBuildingUnit(ccDesc.Type) == true)
            {
                return;
            }

            base.AddCrowdControl(desc, arg);
        }

        protected override IEnumerator ProcessDead(bool needWait)
        {
            if (_environmentObject != null)
                _environmentObject.Enable = false;
            
            yield return base.ProcessDead(needWait);
            // The disappear effect starts only after the base death sequence finishes, and
            // OnDespawn runs only after both have finished.
            yield return SceneBase.ReqStartCoroutine(ProcessDisappearDeadEffect(needWait));

            OnDespawn();
        }

        protected override string GetAnimationName(BasicStateType type)
        {
            switch(type)
            {
                case BasicStateType.Idle: return "wait";
                case BasicStateType.Dead: return "death";
            }

            // Every state other than Idle and Dead has no animation name.
            return null;
        }

        public override void OnBattleFinished()
        {
            base.OnBattleFinished();
            
            // Any non-idle building, including a dead one, is put back to Idle when the battle
            // ends.
            if (State != BasicStateType.Idle)
            {
                this.SetStateAndAnimation(BasicStateType.Idle);
            }
        }
    }
}
