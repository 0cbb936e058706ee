/*
 * A champion unit whose fixed-tick update picks a movement mode from its target and crowd-control
 * state and then fires passive or default actions. The active-skill cooldown carries across lives:
 * ProcessDead pauses it, and OnSpawn resumes it if it is still cooling down, or starts a new one.
 * While despawned, the champion can be shown in a spawn-ready pose with a special shader, and
 * hidden again. FixedUpdateOnEachSomeTicks limits periodic work to one run per
 * UpdateUnitInfoIntervalSeconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ObvaTro;

namespace FenbeTia
{
    public class NUnitChampion : NUnitObject
    {
        protected Action<int> OnUpdateGrade;
        private Action<bool> _onSetVisibleSelectedIconFrame;

        public override void SetStateAndAnimation(BasicStateType stateType)
        {
            // Move uses SetAnimationMoveType instead of a clip name from GetAnimationName, which
            // is used for the other states.
            SetState(stateType);
            if (stateType == BasicStateType.Move)
                SetAnimationMoveType();
            else
                SetAnimation(stateType);
        }

        protected override void OnFixedUpdate()
        {
            base.OnFixedUpdate();

            CrowdControlSystem.OnFixedUpdate();

            UpdateFoward();

            bool isValidMoveState = MoveSystem.ValidateState();

            // While the unit cannot move itself, is acting, or is in its spawn action, it only
            // advances a valid move state. If it is acting, it also waits for the skill life to
            // end. With LifeEndTick 120, an execution tick of 120 returns early and 121 tries a
            // passive action, then the default action.
            if (IsSelfMovableCrowdControl == false || State == BasicStateType.Action || IsInSpawnAction)
            {
                if (isValidMoveState)
                    MoveSystem.OnUpdateState();

                if (State != BasicStateType.Action)
                    return;
                if (NGameController.GetExecutionGameControlTick() <= SkillSystem.LifeEndTick)
                    return;
                if (TryExecutePassiveAction(TriggerEventType.Update) == false)
                    TryExecuteDefaultAction();
                return;
            }

            if (isValidMoveState)
            {
                // With a valid move state, the target is refreshed only on the exact tick that
                // equals UpdateUnitInfoTickCount.
                if (NGameController.GameControlTick == UpdateUnitInfoTickCount)
                    UpdateCurrentTarget(false);
            }
            else
            {
                // With an invalid move state, the target is refreshed and a mode is chosen in this
                // priority order: attack range means Stay and Idle, a predicted target in sight
                // means chase, confusion means Confused, and otherwise the unit moves with the
                // team.
                UpdateCurrentTarget(false);
                if (IsTargetInAttackRange)
                {
                    MoveSystem.TryChangeState(MoveStateType.Stay, null);
                    SetStateAndAnimation(BasicStateType.Idle);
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
            // This runs on every tick that reaches this point, whichever mode was chosen above.
            MoveSystem.OnUpdateState();

            // The default action runs only if no Update-triggered passive action ran.
            if (TryExecutePassiveAction(TriggerEventType.Update) == false)
                TryExecuteDefaultAction();

            FixedUpdateOnEachSomeTicks();
        }

        protected void SetActiveSkillStatus()
        {
            if (IsStartActiveSkillCoolTime == false)
            {
                // This needs a threshold above 1 and a Grade of at least threshold minus 1. A
                // threshold of 3 starts the cooldown at grade 2 or higher, and a threshold of 1 or
                // less never starts it here.
                if (ActiveSkillDesc != null
                    && (GameRule.Data.EnableActiveSkillFromThisChampionGrade) > 1
                    && Grade >= (GameRule.Data.EnableActiveSkillFromThisChampionGrade - 1))
                {
                    StartActiveSkillCoolTime();
                    UpdateActiveCoolTimeProgress(ActiveSkillDesc.Name, 1, false);
                }
            }
        }

        public void ShowSpawnReadyMotion(Vector3 position)
        {
            // This only works on a despawned champion. The shader change, activation and
            // positioning happen before the animation checks, so an early return below still
            // leaves the model visible with the SpawnReady shader.
            if (IsDespawned == false)
                return;

            ShaderSystem.TryChangeShader(ShaderTypeFlag.SpawnReady);

            gameObject.SetActive(true);

            Tf.position = position;
            LookAtTeamFowardDirection();

            string animationName = "attackready";
            if (Animation == null)
            {
                return;
            }

            if (Animation.GetClip(animationName) == null)
            {
                DebugEmpty.LogErrorFormat("ShowSpawnReadyMotion", "Display failed. Animation not found", "LogTag={0}, AnimationName={1}", LogTag, animationName);
                return;
            }

            // A clip that is already playing is left alone instead of being restarted.
            if (Animation.IsPlaying(animationName))
            {
                return;
            }

            if (Animation.Play(animationName) == false)
            {
                return;
            }

            Animation[animationName].speed = 1.0f;
        }

        public void HideSpawnReadyMotion()
        {
            // This undoes ShowSpawnReadyMotion, and like it, does nothing while the champion is
            // spawned.
            if (IsDespawned == false)
                return;

            ShaderSystem.TryRemoveShader(ShaderTypeFlag.SpawnReady);

            gameObject.SetActive(false);
        }

        public bool IsChampionPreparingBattle { get; set; }

        public override void OnSpawn(Vector3 position, Vector3 forward, SkillExecutionInfo info, int degree)
        {
            base.OnSpawn(position, forward, info, degree);

            if (ActiveSkillDesc != null)
            {
                if (IsActiveSkillAvailableGrade)
                {
                    var skillName = ActiveSkillDesc.Name;
                    // If a ticker was started and is still cooling down, for example after
                    // ProcessDead paused it, the remaining time resumes. Otherwise a new cooldown
                    // starts.
                    if (SkillSystem.IsStartedActionCoolTicker(skillName) == true && SkillSystem.IsActionCoolTime(skillName))
                    {
                        SkillSystem.ResumeActionCoolTime(skillName);
                    }
                    else
                    {
                        StartActiveSkillCoolTime(); 
                    }
                }
            }

            IsChampionPreparingBattle = false;

            // Setting: Shadow
            foreach (var smr in SkinnedMeshRendererList)
                smr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
        }

        public void SetVisibleActiveSkillSelectedIconFrame(bool visible)
        {
            _onSetVisibleSelectedIconFrame?.Invoke(visible);
        }

        protected override IEnumerator ProcessDead(bool needWait)
        {
            yield return base.ProcessDead(needWait);

            SkillSystem gameTickSystem = SkillSystem;
            if (ActiveSkillDesc != null)
            {
                if (IsActiveSkillAvailableGrade)
                {
                    var skillName = ActiveSkillDesc.Name;
                    // Pausing keeps the remaining cooldown so the next OnSpawn can resume it
                    // instead of restarting it.
                    gameTickSystem.PauseActionCoolTime(skillName);
                }
            }

            // Despawn waits until the slice effect coroutine, started through SceneBase, has
            // finished.
            yield return SceneBase.ReqStartCoroutine(ProcessSliceDeadEffect(needWait));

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

        protected override void FixedUpdateOnEachSomeTicks()
        {
            // This does nothing until GameControlTick reaches UpdateUnitInfoTickCount, then sets
            // the next run one interval ahead.
            if (NGameController.GameControlTick < UpdateUnitInfoTickCount)
                return;

            UpdateActiveSkillEffect();
            UpdateUnitInfoTickCount = NGameController.GetGameControlTick(UpdateUnitInfoIntervalSeconds);
        }

        private void UpdateActiveSkillEffect()
        {
            if (ActiveSkillDesc == null || IsActiveSkillAvailableGrade == false)
                return;

            ActiveGameTicker tick = SkillSystem.GetActionTicker(ActiveSkillDesc.Name);
            if (tick == null)
                return;
        }

        public override void OnBattleFinished()
        {
            base.OnBattleFinished();

            // The unit switches to Idle only when it is not already idle, so the idle animation is
            // not reapplied.
            if (State != BasicStateType.Idle)
                SetStateAndAnimation(BasicStateType.Idle);
        }
    }
}
