using UnityEngine;

namespace FenbeTia
{
    /// <summary>
    /// A player unit that fights where it stands. Move requests are refused, and Idle plays
    /// "attackready".
    /// </summary>
    public class NUnitPlayerStanding : NUnitPlayer
    {
        public override bool IsSelfMovable()
        {
            // 서서 움직이지 않기 때문에, 더 이상 진행하지 않습니다.

            return false;
        }

        public override void SetStateAndAnimation(BasicStateType stateType)
        {
            SetState(stateType);
            SetAnimation(stateType);
        }

        protected override string GetAnimationName(BasicStateType type)
        {
            switch (type)
            {
                case BasicStateType.Idle:
                    return "attackready";

                case BasicStateType.Dead:
                    return "death";
            }

            return null;
        }

        public override bool MoveTo(Vector3 destination)
        {
            // 서있기 때문에, 더 이상 진행하지 않습니다.

            return false;
        }

        public override bool MoveTowards(Vector3 direction, float speed)
        {
            // 서있기 때문에, 더 이상 진행하지 않습니다.

            return false;
        }

        public override void OnBattleFinished()
        {
            base.OnBattleFinished();

            // At battle end, a unit that is not Idle is returned to Idle so it does not stay in a
            // skill state.
            if (State != BasicStateType.Idle)
            {
                SetStateAndAnimation(BasicStateType.Idle);
            }
        }

        protected override void FixedUpdateOnEachSomeTicks()
        {
            if (NGameController.GameControlTick >= UpdateUnitInfoTickCount)
            {
                UpdateCurrentTarget();

                // 다음에 UpdateUnitInfo() 함수가 실행될 때의 GameControlTick을 얻어옵니다.
                UpdateUnitInfoTickCount = NGameController.GetGameControlTick(UpdateUnitInfoIntervalSeconds);
            }
        }

        /// <summary>
        /// Crowd control and buffs are updated before the attack checks, so their timers keep
        /// running while the unit cannot attack or is using a skill.
        /// </summary>
        protected override void OnFixedUpdate()
        {
            // 군중제어 상태를 갱신합니다.
            CrowdControlSystem.OnFixedUpdate();

            // 버프제어 상태를 갱신합니다.
            BuffSystem.OnFixedUpdate();

            // Facing is updated before the early returns, so the unit keeps turning even when it
            // will not act this step.
            UpdateFoward();

            // 공격 가능한 상태인지 확인합니다.
            if (CanAttack == false)
            {
                return;
            }

            // 공격 가능한 상태가 아니라면 더 이상 진행하지 않습니다.
            if (CrowdControlSystem.State.IsDefaultAttackable == false)
            {
                return;
            }

            // 오브젝트가 Idle 상태가 아니라면 스킬 사용중이라는 의미이기 때문에, 더 이상 진행하지 않습니다.
            if (State != BasicStateType.Idle)
            {
                return;
            }

            // The target is refreshed at most once per UpdateUnitInfoIntervalSeconds, and only
            // while the unit is idle and able to attack.
            FixedUpdateOnEachSomeTicks();

            // 전투가 시작되지 않았으면 동작하지 않습니다.
            // 이 코드는 나중에 추가되었기 때문에 기존의 패시브 스킬 등의 AI 로직은 NGameController.IsBattleStarted 코드 이후에 동작합니다.
            var isBattleStarted = NGameController.IsBattleStarted;

            // Before the battle starts, passive and default actions are skipped and the unit only
            // faces forward when it has no target in range.
            if (isBattleStarted)
            {
                // 패시브 액션을 실행시키도록 시도합니다.
                if (TryExecutePassiveAction(TriggerEventType.Update))
                {
                    return;
                }

                // 기본 스킬을 사용하도록 시도합니다.
                if (TryExecuteDefaultAction())
                {
                    return;
                }
            }

            if (IsTargetInAttackRange == false)
            {
                // StartAction 호출 이전, GetAttackTarget이나 CanUseSkill를 SetFoward에서 사용할 수 있음
                // 또한, SetFoward에서 특별히 애니메이션을 변경하거나, 현재 State을 변경하기도 하니 꼭 확인할 필요가 있음
                // 스킬을 사용해도 OnTriggrEvent같은 정상적인 콜백이 호출되지 않는 경우가 있다면, SetFoward를 검색해 볼 것

                LookAtTeamFowardDirection();
            }
        }
}
}
