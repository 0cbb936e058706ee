/*
 * An enemy archer that never moves and acts only while idle. Each fixed tick it updates crowd
 * control, buffs and facing, then stops if it cannot attack. After that it refreshes its target on
 * a throttle and, once the battle has started, tries a passive action and then the default action.
 * When nothing ran and no target is in range, it turns to face the team's forward direction.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace FenbeTia
{
    public class NUnitEnemyArcher : NUnitObject
    {
        /// <summary>
        /// All three movement entry points refuse, so the archer never moves itself.
        /// </summary>
        public override bool IsSelfMovable()
        {
            return false;
        }

        public override bool MoveTo(Vector3 destination)
        {
            return false;
        }

        public override bool MoveTowards(Vector3 direction, float speed)
        {
            return false;
        }

        protected override void FixedUpdateOnEachSomeTicks()
        {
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

            if (CanAttack == false)
                return;

            if (CrowdControlSystem.State.IsDefaultAttackable == false)
                return;

            // While the archer is acting, each tick ends here, before any targeting or facing
            // work.
            if (State != BasicStateType.Idle)
                return;

            FixedUpdateOnEachSomeTicks();

            bool isBattleStarted = NGameController.IsBattleStarted;
            // Before the battle starts, no actions run, but the facing step below still does.
            if (isBattleStarted)
            {
                if (TryExecutePassiveAction(TriggerEventType.Update))
                    return;
                if (TryExecuteDefaultAction())
                    return;
            }
            // This step is reached only when no action ran, and then it turns the archer toward
            // the team's forward direction if no target is in range.
            if (IsTargetInAttackRange == false)
                LookAtTeamFowardDirection();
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

        public override void SetStateAndAnimation(BasicStateType stateType)
        {
            SetState(stateType);
            SetAnimation(stateType);
        }

        protected override IEnumerator ProcessDead(bool needWait)
        {
            yield return base.ProcessDead(needWait);

            // Despawn waits for the disappear effect coroutine to finish.
            yield return SceneBase.ReqStartCoroutine(ProcessDisappearDeadEffect(needWait));

            OnDespawn(false);
        }
    }
}
