using System;
using System.Collections;
using System.Collections.Generic;
using ObvaTro;
using UnityEngine;

namespace FenbeTia
{
    /// <summary>
    /// A guard tower made of a tower model and an optional foundation model. The foundation always
    /// stays active, keeps its starting rotation and plays its own queued animation beside the
    /// tower model.
    /// </summary>
    public class NUnitGuardTower : NUnitObject
    {
        #region Fields
        private EnvironmentObject _environmentObject;
        
        private int _foundationModelIndex;
        private ModelInfo _foundationModelInfo;
        private Quaternion _initFouindataionModelRotation;

        private AnimationInfo _nextFoundatationModelAnimation;
        private AnimationInfo _currentFoundationAnimation;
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

        private Animation FoundatationModelAnimation { get { return _foundationModelInfo.Animation; } }

        protected override void InitModelView()
        {
            // The tower starts on its first-step model. If there is none, FindIndex returns -1, no
            // tower model matches, and only the foundation is shown.
            SelectedModelIndex = ModelInfos.FindIndex(m => m.ModelType == ModelType.FirstStepOfTower);

            _foundationModelIndex = ModelInfos.FindIndex(m => m.ModelType == ModelType.FoundationOfTower);

            // The foundation is optional. Without it, its animation and the rotation lock in
            // LateUpdate are skipped.
            if (_foundationModelIndex >= 0)
            {
                _foundationModelInfo = ModelInfos[_foundationModelIndex];
                
                // 미리 저장해 둡니다.
                _initFouindataionModelRotation = _foundationModelInfo.ModelObject.transform.rotation;

                // This only queues the animation. It plays on the next OnUpdate.
                SetFoundationModelAnimation(BasicStateType.Idle);
            }

            SetActiveModelInfo();
        }

        protected override void SetActiveModelInfo()
        {
            var count = ModelInfos.Count;

            for (var i = 0; i < count; i++)
            {
                // 현재 타입과 일치거나 파운데이션 모델은 항상 활성화 되어야 합니다.
                ModelInfos[i].ModelObject.SetActive(i == SelectedModelIndex || ModelInfos[i].ModelType == ModelType.FoundationOfTower);
            }
        }

        public override void OnDead(NUnitObject attackUnitObj, int attackSpellCardId, bool isDropExp, bool isDeathMotionSkip = false)
        {
            if (_foundationModelInfo != null)
            {
                // The foundation's death animation is queued before the base OnDead runs.
                SetFoundationModelAnimation(BasicStateType.Dead);
            }

            base.OnDead(attackUnitObj, attackSpellCardId, isDropExp, isDeathMotionSkip);
        }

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

            yield return SceneBase.ReqStartCoroutine(ProcessSliceDeadEffect(needWait));

            // Despawn happens only after the slice effect coroutine has finished.
            OnDespawn(false);
        }

        public override void SetStateAndAnimation(BasicStateType stateType)
        {
            SetState(stateType);
            SetAnimation(stateType);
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

        protected override void OnFixedUpdate()
        {
            // 군중제어 상태를 갱신합니다.
            CrowdControlSystem.OnFixedUpdate();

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
            // while the tower is idle and able to attack.
            FixedUpdateOnEachSomeTicks();

            // 전투가 시작되지 않았으면 동작하지 않습니다.
            // 이 코드는 나중에 추가되었기 때문에 기존의 패시브 스킬 등의 AI 로직은 NGameController.IsBattleStarted 코드 이후에 동작합니다.
            var isBattleStarted = NGameController.IsBattleStarted;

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

            // Before the battle starts, this is the only thing the tower does after the checks
            // above: it faces the team forward direction.
            if (IsTargetInAttackRange == false)
            {
                // StartAction 호출 이전, GetAttackTarget이나 CanUseSkill를 SetFoward에서 사용할 수 있음
                // 또한, SetFoward에서 특별히 애니메이션을 변경하거나, 현재 State을 변경하기도 하니 꼭 확인할 필요가 있음
                // 스킬을 사용해도 OnTriggrEvent같은 정상적인 콜백이 호출되지 않는 경우가 있다면, SetFoward를 검색해 볼 것
                
                LookAtTeamFowardDirection();
            }
        }

        /// <summary>
        /// This queues a request instead of playing it. A second call before the next OnUpdate
        /// replaces the first, so only the latest state is played. Speed is always 1.
        /// </summary>
        private void SetFoundationModelAnimation(BasicStateType stateType)
        {
            var animationName = GetAnimationName(stateType);

            _nextFoundatationModelAnimation = new AnimationInfo
            {
                AnimationName = animationName,
                Speed         = 1f,
                ForcePlay     = true
            };
        }

        protected override void StopAnimation()
        {
            base.StopAnimation();

            // With both the queued and the current animation cleared, the next request plays at
            // once through the "no current animation" branch.
            _nextFoundatationModelAnimation = null;

            _currentFoundationAnimation = null;

            if (_foundationModelInfo != null && FoundatationModelAnimation != null)
            {
                FoundatationModelAnimation.Stop();
            }
        }

        private void PlayFoundationModelAnimation(AnimationInfo info)
        {
            // If the Animation component or the clip is missing, the call returns without
            // recording anything, so the next request is compared against the older current
            // animation.
            if (FoundatationModelAnimation == null)
            {
                return;
            }

            var animationName = info.AnimationName;

            var clip = FoundatationModelAnimation.GetClip(animationName);
            if (clip == null)
            {
                return;
            }

            // 현재 실행되는 애니메이션이 없는 경우 바로 실행.
            if (_currentFoundationAnimation == null)
            {
                FoundatationModelAnimation.Play(animationName);
            }
            // 현재 실행되는 애니메이션이 있는 경우에는 다음 애니메이션을 실행시킬 필요가 있는지 판단합니다.
            else
            {
                if (animationName.Equals(_currentFoundationAnimation.AnimationName))
                {
                    // 같은 애니메이션으로 실행되는 경우 루프 처리가 아니면 재생 시간을 0으로 설정 후 재실행.
                    // clip이 null이 되는 경우가 종종 존재함.
                    if (FoundatationModelAnimation.clip == null || FoundatationModelAnimation.clip.isLooping == false)
                    {
                        FoundatationModelAnimation[animationName].time = 0; // 현재 애니메이션을 다시 재생시킵니다.

                        FoundatationModelAnimation.Play(animationName);
                    }
                }
                else
                {
                    FoundatationModelAnimation.Play(animationName);
                }
            }

            // Speed is applied after Play on every path, so a restarted or changed clip always
            // uses the requested speed.
            FoundatationModelAnimation[info.AnimationName].speed = info.Speed;

            _currentFoundationAnimation = info;
        }

        protected override void OnUpdate()
        {
            // The queued request is used up before base.OnUpdate and cleared, so it plays exactly
            // once.
            if (_nextFoundatationModelAnimation != null)
            {
                PlayFoundationModelAnimation(_nextFoundatationModelAnimation);
                _nextFoundatationModelAnimation = null;
            }

            base.OnUpdate();
        }

        // last update
        private void LateUpdate()
        {
            // LateUpdate runs after the frame's updates and animation, so any rotation set during
            // the frame is undone for the foundation while the tower model keeps its facing.
            if (_foundationModelInfo != null)
            {
                // 기초 공사 모델 회전시키지 않음
                _foundationModelInfo.ModelObject.transform.rotation = _initFouindataionModelRotation;
            }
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

        /// <summary>
        /// Idle is always "wait" here, with no "attackready". This is also the name used for the
        /// foundation's clips.
        /// </summary>
        protected override string GetAnimationName(BasicStateType type)
        {
            switch (type)
            {
                case BasicStateType.Idle:
                    return "wait";

                case BasicStateType.Dead:
                    return "death";
            }

            return null;
        }

        public override void OnBattleFinished()
        {
            base.OnBattleFinished();

            if (State != BasicStateType.Idle)
            {
                SetStateAndAnimation(BasicStateType.Idle);
            }
        }
    }
}
