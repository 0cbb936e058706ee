/*
 * Runs one actor's skills and keeps its per-skill cooldown tickers. Execute starts ProcessExecute,
 * which either drops the request or cancels the running action and waits for it to end.
 * OnExecuteAction_op then records the skill, starts one coroutine per behaviour and starts
 * ProcessActionFinish, which waits for the counted behaviours, stops everything on cancel, reports
 * completion and calls Reset. Cooldowns live in ActionCoolTickerMap, keyed by skill name, and
 * CheckExecuteSkill reads them together with crowd-control, HP, play-time and trigger conditions.
 * Argument carries the per-execution parameters, and the extension class fills and filters its
 * Targets.
 */
using ObvaTro;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace FenbeTia
{
    /// <summary>
    /// One instance serves one actor; execution state (ExecutingActionDesc, the behaviour list and
    /// its count, IsCanceled) describes at most one running action at a time.
    /// </summary>
    public class SkillSystem
    {
        /// <summary>
        /// Per-execution payload handed to every behaviour of an action; it is built by callers and
        /// filtered by the extension methods at the end of this file.
        /// </summary>
        public class Argument
        {
            public NUnitObject Actor;

            // 타겟
            public IList<NUnitObject> Targets;

            // 월드 위치
            public Vector3 Position;

            // 방향
            public Vector3 Direction;

            // 발동 시점에 버프 제공이 되었을 경우 유효한 값.
            public float? StatusDataOnBuffActionTime;
            public int BuffActionMultiplier;

            // 공격 속도 증가율 (Default = 1)
            public float AttackSpeedMultiplier;

            public SkillActionType SkillActionType;

            public int SpellCardId;

            public TargetSideTypeFlag TargetSideTypeFlag;

            public UnitObjectTypeFlag TargetObjectTypeFlag;

            // 데미지, 힐량 에 적용됨.
            public float PowerRate;

            public int RepeatedIndex;

            public Argument()
            {
                // Both flag fields start from UnityUtility.GetAllEnumFlag; the GetTargets
                // extension below overwrites them from a TargetDescription.
                TargetSideTypeFlag = UnityUtility.GetAllEnumFlag<TargetSideTypeFlag>();
                TargetObjectTypeFlag = UnityUtility.GetAllEnumFlag<UnitObjectTypeFlag>();
                // PowerRate and AttackSpeedMultiplier default to 1 so an argument nobody adjusts
                // scales nothing; a lifetime behaviour's duration is multiplied by
                // AttackSpeedMultiplier.
                PowerRate = 1f;
                AttackSpeedMultiplier = 1f;
                RepeatedIndex = 0;
            }

            /// <summary>
            /// Shallow copy: the clone shares the same Targets list instance, but the filter
            /// extensions replace Targets with a new list from ToList instead of editing it, so
            /// filtering a clone leaves the original's targets intact.
            /// </summary>
            public Argument Clone()
            {
                return new Argument
                {
                    Actor = Actor,
                    Targets = Targets,
                    Position = Position,
                    Direction = Direction,
                    StatusDataOnBuffActionTime = StatusDataOnBuffActionTime,
                    BuffActionMultiplier = BuffActionMultiplier,
                    AttackSpeedMultiplier = AttackSpeedMultiplier,
                    SkillActionType = SkillActionType,
                    SpellCardId = SpellCardId,
                    TargetSideTypeFlag = TargetSideTypeFlag,
                    TargetObjectTypeFlag = TargetObjectTypeFlag,
                    PowerRate = PowerRate,
                    RepeatedIndex = RepeatedIndex
                };
            }
        }

        // System.Action : (SkillDesc failedSkillDesc)
        public static EventEx.Type<SkillDescription> onFailedCooltime = new EventEx.Type<SkillDescription>();

        // OnTickFinished 에서 호출(SkillInputManager).
        // 파괴되는 객체가 리셋함.
        public static EventEx.Type<SkillSystem> onResetAll = new EventEx.Type<SkillSystem>();

        /// <summary>
        /// Invoked in ProcessExecute without a null check, so the constructor must receive a
        /// non-null delegate.
        /// </summary>
        protected Action OnSkillActionStarted;

        // skillDescription이 null일 경우 기본공격 모션.
        protected Action<SkillDescription, SkillActionType> OnSkillActionFinished;

        // Cancel과 함께 종료된 경우
        protected Action<SkillActionType> OnSkillActionCanceled;

        protected NUnitObject Actor;

        /// <summary>
        /// Raised by ProcessCancel and read by ProcessActionFinish, which then stops every
        /// executing behaviour; Reset lowers it again.
        /// </summary>
        protected bool IsCanceled = false;

        // Action타입의 Skill을 실행중인 상태인지 체크할 때 사용하는 변수.
        // null이 아닐 때 Action타입 스킬을 실행할 수 없음.
        // null일 경우 실행 가능.
        //
        // OnComplete 이벤트에서 null로 체크해서는 안됨.
        // 그 전에 실행된 동일한 타입의 코루틴이 종료되고 이 변수에 새 값이 설정된 시점에서 실제 통용되는 Completion Routine이 호출 될 수 있음.
        protected string ExecutingSkillName = null;
        /// <summary>
        /// Non-null exactly while an action runs; InAction, the cancel wait loop and the WaitUntil
        /// in ProcessExecute all key off this field.
        /// </summary>
        protected ActionDescription ExecutingActionDesc = null;
        /// <summary>
        /// Compared by enum order in ProcessExecute to decide whether a new request may preempt the
        /// running one. Reset leaves it as is, so InSpawnAction and InActiveAction also test
        /// InAction; only ResetAll returns it to None.
        /// </summary>
        private SkillActionType _currentActionType = SkillActionType.None;

        /// <summary>
        /// Item2 set means a wrapper coroutine with its ActionBehaviour, which gets CancelAction on
        /// cancel. Item2 null means the inner coroutine returned by ActionBehaviour.ProcessExecute,
        /// which is only stopped. The list itself is also passed into each behaviour's
        /// ProcessExecute.
        /// </summary>
        protected readonly IList<Tuple<IEnumerator, ActionBehaviour>> ExecutingBehaviours = new List<Tuple<IEnumerator, ActionBehaviour>>();

        // 하나의 ActorBehaviour 안에 LifeTime, Animation 류가 추가되는 경우 대비
        protected int ExecutingBehavioursCount;

        // 캐릭터 별로 공유되는 거라서, SkillSystem에서 쿨타임 맵 관리하는 형태로 구현.
        // 스킬 별로 쿨타임을 N배 줄이는 버프도 있고, 캐릭터 별 유니크한 설정을 가지기 위함.
        protected Dictionary<string/*스킬 이름*/, ActiveGameTicker> ActionCoolTickerMap = new Dictionary<string, ActiveGameTicker>();

        //리스트 재할당 막기위해서 멤버변수로 분리
        private List<NUnitObject> _temporaryTargets = new List<NUnitObject>();

        /// <summary>
        /// onSkillActionFinished is null-checked before use; onSkillActionStarted is not.
        /// </summary>
        public SkillSystem(NUnitObject actor, Action onSkillActionStarted, Action<SkillDescription, SkillActionType> onSkillActionFinished, Action<SkillActionType> onSkillactionCanceled = null)
        {
            Actor = actor;
            OnSkillActionStarted = onSkillActionStarted;
            OnSkillActionFinished = onSkillActionFinished;
            OnSkillActionCanceled = onSkillactionCanceled;
        }

        public bool InAction => ExecutingActionDesc != null;
        public bool InSpawnAction => _currentActionType == SkillActionType.Spawn && InAction;
        public bool InActiveAction => _currentActionType == SkillActionType.Active && InAction;

        //멤버면수로 분리
        private SkillDescription m_defaultSkillCool;

        /// <summary>
        /// Game-control tick at which the most recent lifetime behaviour ends; Reset keeps it and
        /// only ResetAll zeroes it.
        /// </summary>
        public int LifeEndTick { get; private set; } = 0;

        // 출동 예약 됨
        public bool IsPendingAction { get; private set; } = false;

        /// <summary>
        /// Clears only execution state; cooldown tickers, _currentActionType, LifeEndTick and
        /// IsPendingAction survive, so a finished action does not reset any cooldown.
        /// </summary>
        public void Reset()
        {
            IsCanceled = false;
            ExecutingBehaviours.Clear();
            ExecutingBehavioursCount = 0;
            ExecutingSkillName = null;
            ExecutingActionDesc = null;
        }

        /// <summary>
        /// Cancels the running action by raising IsCanceled and polling each fixed update until
        /// ProcessActionFinish has called Reset; with no running action the loop ends at once and
        /// the flag drops straight back.
        /// </summary>
        public IEnumerator ProcessCancel()
        {
            IsCanceled = true;

            while (ExecutingActionDesc != null)
            {
                yield return CoroutineUtility.WaitForFixedUpdate;
            }

            // Reset already lowered the flag when the action finished; this also lowers it when
            // nothing was running.
            IsCanceled = false;
        }

        public bool IsStartedActionCoolTicker(string actionName)
        {
            return GetActionTicker(actionName) != null;
        }

        public bool IsActionCoolTime(string actionName)
        {
            var ticker = GetActionTicker(actionName);
            return ticker != null && ticker.Active;
        }

        /// <summary>
        /// Creates the ticker for a name the first time it is needed, then restarts it with 0 as
        /// the second argument, so calling this during an active cooldown restarts it from the
        /// beginning.
        /// </summary>
        public void StartActionCoolTime(string actionName, float seconds)
        {
            if (ActionCoolTickerMap.ContainsKey(actionName) == false)
            {
                ActionCoolTickerMap[actionName] = new ActiveGameTicker();
            }

            ActionCoolTickerMap[actionName].Start(seconds, 0);
        }

        /// <summary>
        /// Tick-based overload; an int argument picks this one, and a float argument picks the
        /// seconds version.
        /// </summary>
        public void StartActionCoolTime(string actionName, int durationTick)
        {
            if (ActionCoolTickerMap.ContainsKey(actionName) == false)
            {
                ActionCoolTickerMap[actionName] = new ActiveGameTicker();
            }

            ActionCoolTickerMap[actionName].Start(durationTick, 0);
        }

        //ActionCoolTime보다 backup부분 좀 더 수정해서 코드 길이 최적화 할 생각으로 만듬
        public void StartDefaultAttackCoolTime(string actionName, int durationTick, SkillDescription argDefaultDesc)
        {
            // Kept so UpdateDefaultAttackCoolTimer can recompute the default-attack duration
            // later; the actionName passed here must be "DefaultAttack" for that method and
            // IsDefaultAttackCoolTime to find the ticker.
            m_defaultSkillCool = argDefaultDesc;
            StartActionCoolTime(actionName, durationTick);
        }

        /// <summary>
        /// Names without a ticker are ignored, and the same holds for PauseActionCoolTime.
        /// </summary>
        public void ResumeActionCoolTime(string actionName)
        {
            if (ActionCoolTickerMap.TryGetValue(actionName, out var ticker))
            {
                ticker.Resume();
            }
        }

        public void PauseActionCoolTime(string actionName)
        {
            if (ActionCoolTickerMap.TryGetValue(actionName, out var ticker))
            {
                ticker.Pause();
            }
        }

        /// <summary>
        /// Pauses only tickers that are currently active; Resume below likewise resumes only those
        /// whose Active is true.
        /// </summary>
        public void Pause()
        {
            foreach (var ticker in ActionCoolTickerMap.Values)
            {
                if (ticker != null && ticker.Active)
                {
                    ticker.Pause();
                }
            }
        }

        public void Resume()
        {
            foreach (var ticker in ActionCoolTickerMap.Values)
            {
                if (ticker != null && ticker.Active)
                {
                    ticker.Resume();
                }
            }
        }

        /// <summary>
        /// A skill that never started a cooldown reports 0 rather than being treated as finished.
        /// </summary>
        public float GetCoolTimeProgress(string actionName)
        {
            var ticker = GetActionTicker(actionName);
            if (ticker == null)
            {
                return 0f;
            }

            return ticker.Progress;
        }

        /// <summary>
        /// Adds progressPercent to the current progress rather than setting it, clamps the sum to
        /// 0..1 and skips the tick difference. For example, with Progress 0.4, progressPercent 0.3
        /// and DurationTick 100, percent is 0.7, prevPercent is 0.4 and Skip(30) is called; a
        /// negative progressPercent produces a negative skip.
        /// </summary>
        public void SetActionCoolTimeProgress(string actionName, float progressPercent)
        {
            var ticker = GetActionTicker(actionName);
            if (ticker == null)
            {
                return;
            }

            // When the ticker has run past its duration, DurationTick minus ElapsedTick is
            // negative, so this Skip pulls ElapsedTick back to DurationTick before the delta is
            // measured.
            if (ticker.ElapsedTick > ticker.DurationTick)
            {
                var skip = ticker.DurationTick - ticker.ElapsedTick;
                ticker.Skip(skip);
            }

            var percent = Math.Max(Math.Min((GetCoolTimeProgress(actionName) + progressPercent), 1f), 0f);
            var prevPercent = Math.Min(ticker.Progress, 1f);
            // The cast truncates toward zero, so a delta smaller than one tick skips nothing.
            var tickDelta = (int)((percent - prevPercent) * ticker.DurationTick);
            ticker.Skip(tickDelta);
        }

        public ActiveGameTicker GetActionTicker(string actionName)
        {
            ActiveGameTicker ticker;
            if (ActionCoolTickerMap.TryGetValue(actionName, out ticker))
            {
                return ticker;
            }
            return null;
        }

        public void ReduceActionCoolTimeProgress(string argActionName, float argAmount)
        {
            var ticker = GetActionTicker(argActionName);
            if (ticker == null)
            {
                return;
            }

            // argAmount is in seconds and is converted to ticks; with OneSecondsTickCount of 50,
            // an amount of 0.5 skips 25 ticks.
            ticker.Skip((int)(NGameController.OneSecondsTickCount * argAmount));
        }

        // ActiveSkillChargeSpeed 만큼 Active Skill 차지 속도를 증가.
        public void UpdateSkillChargeTimer()
        {
            // Leaves the ticker alone when the actor has no active skill, the grade does not allow
            // it, the speed is not positive, the ticker is missing or inactive, or progress has
            // reached 1.
            float chargeSpeed = Actor.ActiveSkillChargeSpeed;
            if (Actor.ActiveSkillDesc == null || Actor.IsActiveSkillAvailableGrade == false || chargeSpeed <= 0)
            {
                return;
            }

            var skillName = Actor.ActiveSkillDesc.Name;
            var ticker = GetActionTicker(skillName);
            if (ticker == null || !ticker.Active)
            {
                return;
            }

            var currPercent = ticker.Progress;
            if (currPercent >= 1f)
            {
                // Returning here also keeps the 1 - currPercent division below from reaching zero.
                return;
            }

            //재사용대기시간 25% 감소시키고 싶으면 chargeSpeed를 1.33 정도로 설정.
            float remainTime = ticker.RemainTime;
            // Traced with remaining time 6 s, chargeSpeed 1.5 and progress 0.4: chargeDelta is 4
            // s, newTime is 4 / 0.6, about 6.67 s, and the difference of about 2.67 s becomes
            // about 133 ticks at a fixedDeltaTime of 0.02. The ticker is then restarted over 6.67
            // s with 133 as the second argument to Start.
            float chargeDelta = remainTime / chargeSpeed;
            float newTime = chargeDelta / (1f - currPercent);
            int deltaCharge = (int)((newTime - chargeDelta) / Time.fixedDeltaTime);
            ticker.Start(newTime, deltaCharge);
        }

        /// <summary>
        /// Reads the ticker stored under the literal name "DefaultAttack", the same key
        /// UpdateDefaultAttackCoolTimer uses.
        /// </summary>
        public bool IsDefaultAttackCoolTime
        {
            get
            {
                return IsActionCoolTime("DefaultAttack");
            }
        }

        public float RemainActionCoolTime(string actionName)
        {
            var ticker = GetActionTicker(actionName);
            if (ticker == null)
            {
                return 0f;
            }
            return ticker.RemainTime;
        }

        /// <summary>
        /// Restarts the active default-attack ticker with a duration recomputed from the actor's
        /// current stats and m_defaultSkillCool, passing the existing ElapsedTick, so a change in
        /// attack speed takes effect partway through the cooldown.
        /// </summary>
        public void UpdateDefaultAttackCoolTimer()
        {
            var actionName = "DefaultAttack";
            var ticker = GetActionTicker(actionName);
            if (ticker == null || !ticker.Active)
            {
                return;
            }

            ticker.Start(Actor.GetDefaultAttackCooltime(m_defaultSkillCool), ticker.ElapsedTick);
        }

        /// <summary>
        /// Returns -1 when no skill passes CheckExecuteSkill.
        /// </summary>
        public int GetExecutableSkillId(IEnumerable<SkillDescription> skillDescs, SkillActionType actionType, TriggerEventType triggerEventType)
        {
            var skillDesc = GetExecutableSkill(skillDescs, actionType, triggerEventType);
            return skillDesc != null ? skillDesc.Id : -1;
        }

        /// <summary>
        /// Returns the first executable skill in enumeration order, so the order of skillDescs sets
        /// priority; GetExecutableSkill_op gives the same result with a plain loop.
        /// </summary>
        public SkillDescription GetExecutableSkill(IEnumerable<SkillDescription> skillDescs, SkillActionType actionType, TriggerEventType triggerEventType)
        {
            return skillDescs.FirstOrDefault(s => CheckExecuteSkill(s, actionType, triggerEventType));
        }

        // GetExecutableSkill 대체. GetExecutableSkill 오버헤드 많아서 대체 함수만듬
        public SkillDescription GetExecutableSkill_op(IEnumerable<SkillDescription> skillDescs, SkillActionType actionType, TriggerEventType triggerEventType)
        {
            foreach (var skillDesc in skillDescs)
            {
                if (CheckExecuteSkill(skillDesc, actionType, triggerEventType))
                {
                    return skillDesc;
                }
            }
            return null;
        }

        /// <summary>
        /// Both bounds are inclusive, and the float play time is compared directly with the int
        /// bounds.
        /// </summary>
        private bool CheckTimeInRange(int minTime, int maxTime)
        {
            float value = NGameController.PlayTime;
            return minTime <= value && value <= maxTime;
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure. Default attacks skip the
        /// cooldown check, and onFailedCooltime fires only for a cooldown failure when argNotice is
        /// true.
        /// </summary>
        public bool CheckExecuteSkill(SkillDescription skillDesc, SkillActionType actionType, TriggerEventType triggerEventType,
            bool argNotice = false)
        {
            if (skillDesc == null || skillDesc.SkillTrigger == null)
            {
                return false;
            }

            if (actionType == SkillActionType.Default)
            {
                // 행동불능 상태면 Default attack 실행 할 수 없음.
                if (!Actor.CrowdControlSystem.State.IsDefaultAttackable)
                {
                    return false;
                }
            }
            else
            {
                // 쿨타임 체크.
                // 쿨타임 체크가 끝날 때 까지, 다른 조건체크를 하지 않고 바로 return.
                var remainCoolTime = RemainActionCoolTime(skillDesc.Name);
                // A cooldown whose remaining time is at most GameTickDelayTime already counts as
                // ready.
                if (remainCoolTime > NGameController.GameTickDelayTime)
                {
                    if (argNotice)
                    {
                        onFailedCooltime.Call(skillDesc);
                    }
                    return false;
                }

                // 행동불능 상태면 스킬 실행할 수 없음.
                if (!Actor.CrowdControlSystem.State.IsSkillCastable)
                {
                    return false;
                }
            }

            // An HP or time window applies only when its maximum is positive; a maximum of 0 turns
            // that check off.
            if (skillDesc.SkillTrigger.MaxHp > 0f && !Actor.CheckHpInRange(skillDesc.SkillTrigger.MinHp, skillDesc.SkillTrigger.MaxHp))
            {
                return false;
            }

            if (skillDesc.SkillTrigger.MaxTime > 0 && !CheckTimeInRange(skillDesc.SkillTrigger.MinTime, skillDesc.SkillTrigger.MaxTime))
            {
                return false;
            }

            if (triggerEventType != TriggerEventType.None)
            {
                // 트리거 조건체크.
                var argument = new SkillTrigger.Argument { TriggerEventType = triggerEventType, Actor = Actor };

                // The shared _temporaryTargets list is handed to every trigger check, so its
                // contents are overwritten by the next call.
                if (!skillDesc.SkillTrigger.Check(argument, _temporaryTargets))
                {
                    return false;
                }
            }

            // 즉사 체크는 마지막에.
            if (triggerEventType == TriggerEventType.Dead)
            {
                return true;
            }

            if (Actor.IsDeadOrDespawned)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runtime gate that is separate from CheckExecuteSkill: it ignores cooldowns, rejects any
        /// request while an Active-type action runs and requires an attackable current target for
        /// default attacks.
        /// </summary>
        public bool CanExecuteSkill(SkillDescription skillDesc, SkillActionType actionType, TriggerEventType triggerEventType)
        {
            // 즉사 체크는 마지막에.
            if (triggerEventType == TriggerEventType.Dead)
            {
                return true;
            }

            if (Actor.IsDeadOrDespawned)
            {
                return false;
            }

            if (InActiveAction)
            {
                return false;
            }

            if (actionType == SkillActionType.Default)
            {
                if (!Actor.HasAttackableCurrentTarget)
                {
                    return false;
                }

                // 행동불능 상태면 Default attack 실행 할 수 없음.
                if (!Actor.CrowdControlSystem.State.IsDefaultAttackable)
                {
                    return false;
                }
            }
            else
            {
                // 행동불능 상태면 스킬 실행할 수 없음.
                if (!Actor.CrowdControlSystem.State.IsSkillCastable)
                {
                    return false;
                }
            }

            return true;
        }

        // Target List 새로 할당.
        public IList<NUnitObject> GetTargets(SkillDescription skillDesc, bool includeEnemyHiddenTarget)
        {
            return skillDesc.SkillTrigger.TargetDescription != null
                ? skillDesc.SkillTrigger.TargetDescription.GetTargets(Actor, includeEnemyHiddenTarget)
                : null;
        }

        // 입력된 List에 넣어줌.
        public void GetTargets_op(List<NUnitObject> targetList, SkillDescription skillDesc, bool includeEnemyHiddenTarget)
        {
            targetList.Clear();
            if (skillDesc.SkillTrigger.TargetDescription != null)
            {
                skillDesc.SkillTrigger.TargetDescription.GetTargets_op(targetList, Actor, includeEnemyHiddenTarget);
            }
        }

        // 타겟과 입력위치 기반으로 실행할 스킬의 정방향을 전달.
        public Vector3 GetDirection(SkillDescription skillDesc, Vector3? inputPosition, NUnitObject target)
        {
            // ToTarget yields zero for a null target and UserInputPosition yields zero with no
            // input; OnExecuteAction_op replaces any direction shorter than 0.1 with TeamForward.
            // Unlisted direction types also return zero.
            switch (skillDesc.ActorDirectionType)
            {
                case ActorDirectionType.Forward:
                    return Actor.Tf.forward;

                case ActorDirectionType.ToTarget:
                    return ((target != null) ? UnityUtility.GetDirection(Actor, target) : Vector3.zero);

                case ActorDirectionType.TeamForward:
                    return Actor.TeamForward;

                case ActorDirectionType.UserInputPosition:
                    return inputPosition.HasValue ? UnityUtility.GetDirection(Actor.Position, inputPosition.Value) : Vector3.zero;

                case ActorDirectionType.UserInputTarget:
                    return UnityUtility.GetDirection(Actor, target);
            }

            return Vector3.zero;
        }

        /// <summary>
        /// Only schedules ProcessExecute on the scene runner, so the action starts later, possibly
        /// after a previous action is cancelled.
        /// </summary>
        public void Execute(SkillDescription skillDesc, Argument arg, int coolTimeEndTick)
        {
            SceneBase.ReqStartCoroutine(ProcessExecute(skillDesc, arg));
        }

        private IEnumerator ProcessExecute(SkillDescription skillDesc, Argument arg)
        {
            if (InAction)
            {
                // Enum order decides preemption: a request whose type sorts below the running
                // action's type is dropped. An equal or higher type cancels the running action and
                // waits for it to end.
                if (_currentActionType > arg.SkillActionType)
                {
                    yield break;
                }

                IsPendingAction = true;

                // 코루틴으로 처리하지 않는다. 풀링된 객체가 dequeue되는 순간 재생 될 수 있음.
                SceneBase.ReqStartCoroutine(ProcessCancel());

                // 종료될 때 까지 대기.
                yield return new WaitUntil(() => InAction == false);
            }

            IsPendingAction = false;

            _currentActionType = arg.SkillActionType;

            OnSkillActionStarted();
            OnExecuteAction_op(skillDesc, arg);
        }

        private void OnExecuteAction_op(SkillDescription skillDesc, Argument arg)
        {
            // Reaching this with an action still recorded means the wait in ProcessExecute was
            // bypassed, so this throws instead of overwriting the running action's state.
            if (ExecutingActionDesc != null)
            {
                throw new Exception($"[{Actor.LogTag}] Another action({ExecutingSkillName}) is already executing!! - {skillDesc.Name}");
            }

            var actionDesc = skillDesc.ActionDescription;

            ExecutingSkillName = skillDesc.Name;
            ExecutingActionDesc = actionDesc;
            ExecutingBehavioursCount = 0;
            ExecutingBehaviours.Clear();

            var len = actionDesc.BehaviourDescriptions.Length;
            for (var i = 0; i < len; ++i)
            {
                var desc = actionDesc.BehaviourDescriptions[i];
                var actionBehaviour = desc.GetActionBehaviour();

                // Each wrapper coroutine is stored with its behaviour so cancellation can call
                // CancelAction on it and then stop the coroutine.
                var coroutine = ProcessExecuteBehaviour(desc, actionBehaviour, arg);
                if (coroutine != null)
                {
                    var executingBehaviour = new Tuple<IEnumerator, ActionBehaviour>(coroutine, actionBehaviour);

                    ExecutingBehaviours.Add(executingBehaviour);
                    SceneBase.ReqStartCoroutine(coroutine);
                }
            }

            // 테스트 액터 이동방향으로 바라보도록 또는 공겨할 타겟을 바라보도록
            var direction = arg.Direction.magnitude >= 0.1f ? arg.Direction : Actor.TeamForward;
            Actor.LookAtFowardSmoothly(direction);

            // Started last, after every behaviour coroutine has been requested; if
            // ExecutingBehavioursCount is still zero when it first runs, it does not wait at all.
            SceneBase.ReqStartCoroutine(ProcessActionFinish(skillDesc, arg.SkillActionType));
        }

        private IEnumerator ProcessExecuteBehaviour(BehaviourDescription desc, ActionBehaviour actionBehaviour, Argument arg)
        {
            // The inner coroutine is registered with a null behaviour, so on cancel it is stopped
            // without a second CancelAction call.
            var coroutine = actionBehaviour.ProcessExecute(desc, arg, ExecutingBehaviours);
            if (coroutine != null)
            {
                var executingBehaviour = new Tuple<IEnumerator, ActionBehaviour>(coroutine, null);
                ExecutingBehaviours.Add(executingBehaviour);
            }

            // 코루틴을 병렬로 받아야되는 경우
            // 1. LifeTime, Animation으로 Behaviour의 종료타이밍과 상관없이 지속되는 경우.
            // 2. Behaviour중 사이카의 LifeTime종료 시 End 조건만 체크하고 이어서 순차적으로 실행되는 경우.
            // 3. ActiveSkill의 LifetimeEnd 전까지 AnimEnd처럼 ASEnd(현재 Running하는 ActionBehaviour가 바로 다음 BA 실행)로 예약 설정해놓으면 스킬 아예 돌아가지 않는 경우
            var lifeTimeBehaviour = desc as BehaviourDescLifeTime;
            // Only lifetime and animation behaviours change ExecutingBehavioursCount, so only they
            // keep the action alive; other behaviours are started and not waited for.
            if (lifeTimeBehaviour != null)
            {
                ExecutingBehavioursCount += 1;

                // LifeTime 보존.
                var duration = lifeTimeBehaviour.DurationSeconds * arg.AttackSpeedMultiplier;
                LifeEndTick = NGameController.GetGameControlTick(duration);

                yield return SceneBase.ReqStartCoroutine(coroutine);

                ExecutingBehavioursCount -= 1;
            }
            else if (desc is BehaviourDescAnimation)
            {
                ExecutingBehavioursCount += 1;
                yield return SceneBase.ReqStartCoroutine(coroutine);
                ExecutingBehavioursCount -= 1;
            }
            else
            {
                SceneBase.ReqStartCoroutine(coroutine);
            }
        }

        /// <summary>
        /// Ends an action either when every counted behaviour has finished or as soon as IsCanceled
        /// is raised, whichever comes first.
        /// </summary>
        private IEnumerator ProcessActionFinish(SkillDescription skillDesc, SkillActionType skillActionType)
        {
            // 코루틴이 완료될 때 까지 기다림.
            while (ExecutingBehavioursCount > 0 && !IsCanceled)
            {
                yield return CoroutineUtility.WaitForFixedUpdate;
            }

            if (IsCanceled)
            {
                // Cancellation calls CancelAction on each behaviour-tagged entry and stops every
                // recorded coroutine, both wrappers and inner ones.
                var count2 = ExecutingBehaviours.Count;
                for (var i = 0; i < count2; ++i)
                {
                    var executingBehaviours = ExecutingBehaviours[i];
                    var coroutine = executingBehaviours.Item1;
                    var actionBehaviour = executingBehaviours.Item2;

                    if (actionBehaviour != null)
                    {
                        actionBehaviour.CancelAction();
                    }

                    SceneBase.ReqStopCoroutine(coroutine);
                }
            }

            // The finish callback runs before Reset, so ExecutingActionDesc is still set and
            // InAction is still true inside it.
            if (OnSkillActionFinished != null)
            {
                OnSkillActionFinished(skillDesc, skillActionType);
            }

            // Clearing ExecutingActionDesc here is what releases ProcessCancel's loop and the
            // WaitUntil of a pending ProcessExecute.
            Reset();
        }

        // 사용되는 스킬의 actor 반환.
        public NUnitObject ownedActor => Actor;

        /// <summary>
        /// Unlike the cancel path in ProcessActionFinish, this tolerates null entries and null
        /// coroutines, and it empties the list afterwards.
        /// </summary>
        private void ClearExecutingBehaviours()
        {
            foreach (var behaviours in ExecutingBehaviours)
            {
                if (behaviours != null)
                {
                    if (behaviours.Item2 != null)
                    {
                        behaviours.Item2.CancelAction();
                    }

                    if (behaviours.Item1 != null)
                    {
                        SceneBase.ReqStopCoroutine(behaviours.Item1);
                    }
                }
            }
            ExecutingBehaviours.Clear();
        }

        // 캐릭터가 파괴되는 시점에서 강제로 스킬코루틴 종료.
        // 캐릭터의 즉사 버튼.
        // 파괴되는 객체에서 사용.
        public void ResetAll()
        {
            ClearExecutingBehaviours();
            Reset();

            LifeEndTick = 0;
            IsPendingAction = false;

            ActionCoolTickerMap.Clear();
            _currentActionType = SkillActionType.None;
            m_defaultSkillCool = null;

            onResetAll.Call(this);
        }
    }

    public static class SkillSystemArgumentExtensions
    {
        /// <summary>
        /// A null result from the TargetDescription becomes an empty array, so the filter
        /// extensions below never receive a null Targets after this call.
        /// </summary>
        public static void GetTargets(this SkillSystem.Argument arg, TargetDescription targetDesc)
        {
            arg.Targets = targetDesc.GetTargets(arg.Actor, arg.Position, true) ?? new NUnitObject[0];
            arg.TargetSideTypeFlag = targetDesc.GetTargetSideTypeFlag(arg.Actor);
            arg.TargetObjectTypeFlag = targetDesc.GetTargetObjectTypeFlag(arg.Actor);
        }

        // TargetDescriptoin에서 혼전 체크 안하도록해서 Target 재 처리 해주는게 더 나음.
        public static void ResetTargetApplyConfusedCc(this SkillSystem.Argument arg)
        {
            // 혼전 중이면 그 방향에 따라 타겟을 변경시킴
            if (arg.Actor.IsConfusedCrowdControl)
            {
                // Any side other than PlayerLeft maps to PlayerLeft as the opposing side.
                var targetSide = (arg.Actor.TeamSide == TeamSide.PlayerLeft) ? TeamSide.InvaderRight : TeamSide.PlayerLeft;
                // Only a flag exactly equal to Ally keeps the actor's own side; combined flags and
                // Opponent select the opposing side, and the actor itself is always kept.
                var targetTeamSide = arg.TargetSideTypeFlag == TargetSideTypeFlag.Ally ? arg.Actor.TeamSide : targetSide;

                arg.Targets = arg.Targets.Where(t => t.TeamSide == targetTeamSide || t == arg.Actor).ToList();
            }
        }

        public static void ResetTargetApplyTeamSideFilter(this SkillSystem.Argument arg, TargetSideTypeFlag targetSideFilter)
        {
            // 혼전 중이면 그 방향에 따라 타겟 타입을 변경시킴
            if (arg.Actor.IsConfusedCrowdControl)
            {
                // Confusion swaps the filter: Ally becomes Opponent and any other value becomes
                // Ally, so a confused actor with an Opponent filter keeps its allies.
                targetSideFilter = targetSideFilter == TargetSideTypeFlag.Ally ? TargetSideTypeFlag.Opponent : TargetSideTypeFlag.Ally;
            }

            if (targetSideFilter == TargetSideTypeFlag.Ally)
            {
                // Ally keeps units on the actor's side, which includes the actor if it is in the
                // list; any other filter keeps only units on a different side.
                arg.Targets = arg.Targets.Where(t => t.TeamSide == arg.Actor.TeamSide).ToList();
            }
            else
            {
                arg.Targets = arg.Targets.Where(t => t.TeamSide != arg.Actor.TeamSide).ToList();
            }
        }

        public static void ResetTargetApplyUnitObjectTypeFilter(this SkillSystem.Argument arg, UnitObjectTypeFlag unitObjectTypeFilter)
        {
            // Keeps the targets whose UnitObjectType.IsBelongTo accepts the filter; like the other
            // filters, it needs a non-null Targets and replaces it with a new list.
            arg.Targets = arg.Targets.Where(t => t.UnitObjectType.IsBelongTo(unitObjectTypeFilter)).ToList();
        }
    }
}
