/*
 * Runs a walking minion. Each fixed update advances crowd control, facing and movement, then picks
 * a move state: stay in attack range, chase a predicted target, wander when confused, otherwise
 * advance along the team forward. It then tries a passive action before a default one. While
 * movement is blocked by crowd control, an action or a spawn action, only the existing move state
 * advances and overlong actions are ended. Death plays a disappear effect and then despawns.
 * NUnitMinionMedium adds nothing of its own.
 */
using System.Collections;
using UnityEngine;

namespace FenbeTia
{
    public class NUnitMinion : NUnitObject
    {
        #region Public Methods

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

        #endregion

        #region Protected Methods

        /// <summary>
        /// Refreshes the target only once the scheduled tick is reached, then schedules the next
        /// refresh one interval ahead.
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

            // 군중제어 상태를 갱신합니다.
            CrowdControlSystem.OnFixedUpdate();

            UpdateFoward();

            // True keeps the current move state and only runs the throttled refresh; false
            // re-chooses the move state below.
            var updateMoveState = MoveSystem.ValidateState();

            //군중제어에 의해 멈춰있어야 하는지 확인합니다. 스킬 사용 중에 군중제어 상태가 해제되면 문제가 생김
            if (IsSelfMovableCrowdControl == false ||
                State                     == BasicStateType.Action ||
                IsInSpawnAction)
            {
                // With movement blocked, no new move state or action is chosen this update.
                if (updateMoveState)
                {
                    MoveSystem.OnUpdateState();
                }

                // 정해진 시간 이내에 스킬을 종료시키기 위해서, LifeEndTick 사용
                if (State == BasicStateType.Action && NGameController.GetExecutionGameControlTick() > SkillSystem.LifeEndTick)
                {
                    // Ends an action that has run past LifeEndTick by trying the default action.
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
                // Re-choosing forces an immediate target refresh and restarts the throttle
                // schedule.
                UpdateCurrentTarget();

                UpdateUnitInfoTickCount = NGameController.GetGameControlTick(UpdateUnitInfoIntervalSeconds);

                // Unlike the guard, the minion has no spawn-area check: with no target and no
                // confusion it always walks along the team forward direction.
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
                else
                {
                    MoveSystem.TryChangeState(MoveStateType.TeamFoward, null);

                    SetStateAndAnimation(BasicStateType.Move);
                }
            }

            // Runs on every update that gets past the early return.
            MoveSystem.OnUpdateState();

            // 패시브 액션을 실행시키도록 시도합니다.
            if (TryExecutePassiveAction(TriggerEventType.Update) == false)
            {
                // 기본 스킬을 사용하도록 시도합니다.
                TryExecuteDefaultAction();
            }
        }

        /// <summary>
        /// Base death steps, then the disappear effect, then despawn with despawnedBySkill false.
        /// </summary>
        protected override IEnumerator ProcessDead(bool needWait)
        {
            yield return base.ProcessDead(needWait);

            yield return SceneBase.ReqStartCoroutine(ProcessDisappearDeadEffect(needWait));

            OnDespawn(false);
        }

        /// <summary>
        /// States other than Idle, Move and Dead map to null.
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
        /// Returns to Idle at battle end unless already idle.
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

// 중형 몬스터 클래스입니다.
public class NUnitMinionMedium : NUnitMinion
{
}
}
