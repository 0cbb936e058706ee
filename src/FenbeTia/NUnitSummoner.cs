using System.Collections;
using UnityEngine;

namespace FenbeTia
{
    /// <summary>
    /// A building that summons units. It never moves and only turns toward its target or the team's
    /// forward direction. Crowd control types it is immune to are dropped before they take effect.
    /// </summary>
    public class NUnitSummoner : NUnitObject
    {
        #region Fields
        private EnvironmentObject _environmentObject;
        #endregion

        #region UnityEngine.MonoDevelop

        protected override void Awake()
        {
            base.Awake();

            _environmentObject = GetComponentInChildren<EnvironmentObject>();
        }

        #endregion

        public override bool IsSelfMovable()
        {
            // AI에 의해서 움직이지 않습니다.

            return false;
        }

        /// <summary>
        /// The death order is fixed. The focus effect is switched off first, then the base death
        /// step runs, then the slice effect plays. The unit despawns only after both coroutines
        /// finish.
        /// </summary>
        protected override IEnumerator ProcessDead(bool needWait)
        {
            // 수비대는 이미 디스폰(Unactivate) 된 상태이기 때문에,
            // 몬스터가 던져준 포커싱 이펙트가 남아 있을 수가 있기 때문에
            // 환경 오브젝트(포커싱) 를 지우는 코드가 필요함
            // 수비대건물은 이전 시점에서 이펙트가 지워져서(잔여 이펙트는 global-common/skill/misc/ef_campfire_s0001/focus_particle)
            // 이런 코드 불필요
            if (_environmentObject != null)
            {
                _environmentObject.Enable = false;
            }

            yield return base.ProcessDead(needWait);

            // This waits for the slice effect to finish, so OnDespawn below never runs while the
            // effect is still playing.
            yield return SceneBase.ReqStartCoroutine(ProcessSliceDeadEffect(needWait));

            OnDespawn(false);
        }

        public override void SetStateAndAnimation(BasicStateType stateType)
        {
            SetState(stateType);
            SetAnimation(stateType);
        }

        protected override void FixedUpdateOnEachSomeTicks()
        {
            // Targets are refreshed only once the game tick reaches the stored tick, so this runs
            // once per UpdateUnitInfoIntervalSeconds rather than on every fixed step.
            if (NGameController.GameControlTick >= UpdateUnitInfoTickCount)
            {
                UpdateCurrentTarget();

                // 다음에 UpdateUnitInfo() 함수가 실행될 때의 GameControlTick을 얻어옵니다.
                UpdateUnitInfoTickCount = NGameController.GetGameControlTick(UpdateUnitInfoIntervalSeconds);
            }
        }

        protected override void OnFixedUpdate()
        {
            base.OnFixedUpdate();

            // 군중제어 상태를 갱신합니다.
            CrowdControlSystem.OnFixedUpdate();

            // Facing is updated before the attack checks, so the building keeps turning even while
            // it cannot attack or is busy with a skill.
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

            // The target is refreshed only when the building can attack, is not blocked by crowd
            // control and is idle. While a skill plays, the current target is left as it is.
            FixedUpdateOnEachSomeTicks();

            // 전투가 시작되지 않았으면 동작하지 않습니다.
            // 이 코드는 나중에 추가되었기 때문에 기존의 패시브 스킬 등의 AI 로직은 NGameController.IsBattleStarted 코드 이후에 동작합니다.
            bool isBattleStarted = NGameController.IsBattleStarted;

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

            // This is also reached before the battle starts, so the building faces the team
            // forward direction until a target comes into attack range.
            if (IsTargetInAttackRange == false)
            {
                // StartAction 호출 이전, GetAttackTarget이나 CanUseSkill를 SetFoward에서 사용할 수 있음
                // 또한, SetFoward에서 특별히 애니메이션을 변경하거나, 현재 State을 변경하기도 하니 꼭 확인할 필요가 있음
                // 스킬을 사용해도 OnTriggrEvent같은 정상적인 콜백이 호출되지 않는 경우가 있다면, SetFoward를 검색해 볼 것

                // 팀 전방을 바라봅니다.
                LookAtTeamFowardDirection();
            }
        }

        public override void OnDead(NUnitObject attackUnitObj, int attackSpellCardId, bool isDropExp, bool isDeathMotionSkip = false)
        {
            base.OnDead(attackUnitObj, attackSpellCardId, isDropExp, isDeathMotionSkip);
        }

        public override bool MoveTo(Vector3 destination)
        {
            // 건물은 항상 제자리에 위치하기 때문에, 더 이상 진행하지 않습니다.

            return false;
        }

        public override bool MoveTowards(Vector3 direction, float speed)
        {
            // 건물은 항상 제자리에 위치하기 때문에, 더 이상 진행하지 않습니다.

            return false;
        }

        public override void AddCrowdControl(BehaviourDescCrowdControl desc, SkillSystem.Argument arg)
        {
            var controlDescription = desc.Desc;

            // 면역을 추가하는게 아니라, 군중제어 영향안받도록 수정
            if (CrowdControlSystem.IsImmuneToBuildingUnit(controlDescription.Type))
            {
                return;
            }

            base.AddCrowdControl(desc, arg);
        }

        public override void OnSyncUpdateHp(float diffHp, int sourceId, int sourceSpellCardId)
        {
            base.OnSyncUpdateHp(diffHp, sourceId, sourceSpellCardId);

            // Any HP sync, whether damage or healing, re-activates the building.
            Activate(true, false);
        }

        /// <summary>
        /// The Idle animation depends on CanAttack: "attackready" for a building that can attack
        /// and "wait" otherwise. States not listed return null.
        /// </summary>
        protected override string GetAnimationName(BasicStateType type)
        {
            switch (type)
            {
                case BasicStateType.Idle:
                    if (CanAttack)
                    {
                        return "attackready";
                    }

                    return "wait";

                case BasicStateType.Dead:
                    return "death";
            }

            return null;
        }

        public override void OnBattleFinished()
        {
            base.OnBattleFinished();

            // At battle end, a building that is not Idle is put back to Idle so it stops showing a
            // skill or other state animation.
            if (State != BasicStateType.Idle)
            {
                SetStateAndAnimation(BasicStateType.Idle);
            }
        }
    }
}
