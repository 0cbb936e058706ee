/*
 * Runs one behaviour description as coroutines on behalf of a subclass. ProcessExecute waits the
 * description's delay, scaled by the attack speed multiplier, and then either runs once or starts
 * ProcessRepeatedExecute for RepeatCount iterations. Each run works on a clone of the argument
 * whose targets are re-resolved and filtered. It starts the description's effects through
 * ShowEffect and ProcessShowEffect, then yields on the subclass's ProcessExecuteInternal. Effects
 * marked IsCancelable are collected in _effectComponentList so CancelAction can despawn them. When
 * executingBehaviours is supplied, coroutines started on the side are appended to it with a null
 * behaviour.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using ObvaTro;

namespace FenbeTia
{
    /// <summary>
    /// 구체적인 EffectDescription을 처리하는 클래스.
    /// BehaviourController에 의해 실행됨.
    /// </summary>
    public abstract class ActionBehaviour
    {
        /// <summary>
        /// 생성된 Effect의 Pool List. 이 클래스에서 Despawn시킨다.
        /// </summary>
        private IList<NEffectComponent> _effectComponentList;

        /// <summary>
        /// Despawns each non-null effect recorded by ProcessShowEffect and empties the list, so a
        /// second call has nothing to despawn. Before any effect has been spawned the list is null
        /// and the call returns at once. Effects with IsCancelable false were never recorded, so
        /// they keep playing.
        /// </summary>
        public virtual void CancelAction()
        {
            if (_effectComponentList == null)
            {
                return;
            }

            foreach (var fx in _effectComponentList)
            {
                if (fx == null)
                {
                    continue;
                }

                fx.Despawn();
            }

            _effectComponentList.Clear();
        }

        #region Private or Protected Methods

        /// <summary>
        /// With a RepeatCount of zero or less, the behaviour runs once inline. Otherwise the
        /// repeated run is started as its own coroutine, and this method finishes without yielding
        /// on it. Example: DelaySeconds 0.5 with AttackSpeedMultiplier 0.8 waits 0.4 seconds before
        /// either path.
        /// </summary>
        public IEnumerator ProcessExecute(
            BehaviourDescription behaviourDesc,
            SkillSystem.Argument arg,
            IList<Tuple<IEnumerator, ActionBehaviour>> executingBehaviours = null)
        {
            if (behaviourDesc.DelaySeconds > 0)
            {
                var delaySeconds = behaviourDesc.DelaySeconds * arg.AttackSpeedMultiplier;
                yield return NGameController.ProcessWaitSeconds(delaySeconds);
            }

            if (behaviourDesc.RepeatCount <= 0)
            {
                // Target resolution and filtering below are applied to this clone rather than to
                // arg.
                var localArg = arg.Clone();

                if (behaviourDesc.TargetDescription != null)
                {
                    // behaviour 별로 다시 타겟을 구해서
                    localArg.GetTargets(behaviourDesc.TargetDescription);
                }

                // Behaviour에 지정된 타겟 중에서, Debuff(Cc) 사용으로 작동이 불가능해진 대상은 제거.
                if (localArg.Targets != null)
                {
                    // 짜피 초기화니까. false면 리스트에서 제거.
                    localArg.ResetTargetApplyConfusedCc();

                    // 짜피 초기화니까. false면 리스트에서 제거.
                    if (behaviourDesc.TargetSideFilter == TargetSideTypeFlag.Ally || behaviourDesc.TargetSideFilter == TargetSideTypeFlag.Enemy)
                    {
                        // Only the exact Ally or Enemy value filters by side; any other value,
                        // including a combination of flags, leaves the side unfiltered.
                        localArg.ResetTargetApplyTeamSideFilter(behaviourDesc.TargetSideFilter);
                    }

                    // 짜피 초기화니까. false면 리스트에서 제거.
                    if (behaviourDesc.TargetUnitObjectTypeFilter != UnitObjectTypeFlag.None)
                    {
                        // None means no object type filter is applied.
                        localArg.ResetTargetApplyUnitObjectTypeFilter(behaviourDesc.TargetUnitObjectTypeFilter);
                    }
                }

                // Buff and crowd-control descriptions make this true and skip ShowEffect here.
                // Effects are started before the internal coroutine, so they play alongside it
                // rather than after it.
                if (behaviourDesc.IsNeedSpecialProcessForEffectDescription() == false)
                {
                    if (behaviourDesc.EffectDescriptions != null)
                    {
                        ShowEffect(behaviourDesc, behaviourDesc.EffectDescriptions, localArg, 0, executingBehaviours);
                    }
                }

                // The single-run path yields on the started internal run, while the repeated path
                // below does not yield on its coroutine.
                yield return SceneBase.ReqStartCoroutine(
                    ProcessExecuteInternal(behaviourDesc, localArg, executingBehaviours));
            }
            else
            {
                // Calling the iterator only creates it. It is added to executingBehaviours with a
                // null behaviour, then started and not yielded on.
                var repeatedExecute = ProcessRepeatedExecute(behaviourDesc, arg, executingBehaviours);
                if (repeatedExecute != null)
                {
                    if (executingBehaviours != null)
                    {
                        executingBehaviours.Add(new Tuple<IEnumerator, ActionBehaviour>(repeatedExecute, null));
                    }

                    SceneBase.ReqStartCoroutine(repeatedExecute);
                }
            }
        }

        /// <summary>
        /// Each iteration's end tick is advanced by a fixed step from the starting tick, not from
        /// when the iteration finished. Example: starting at tick 100 with a step of 5 and
        /// RepeatCount 3, the iterations end at ticks 105, 110 and 115. A wait also follows the
        /// last iteration.
        /// </summary>
        public IEnumerator ProcessRepeatedExecute(
            BehaviourDescription behaviourDesc,
            SkillSystem.Argument arg,
            IList<Tuple<IEnumerator, ActionBehaviour>> executingBehaviours = null)
        {
            var repeatIntervalSeconds = behaviourDesc.RepeatIntervalSeconds * arg.AttackSpeedMultiplier;
            // The step is the tick value GetGameControlTick returns for the scaled interval, minus
            // the current tick. It is computed once, so a later change to AttackSpeedMultiplier
            // does not alter the spacing of this run.
            var tickCount = NGameController.GetGameControlTick(repeatIntervalSeconds) - NGameController.GameControlTick;
            var repeatIntervalTickCount = NGameController.GameControlTick;

            for (int i = 0; i < behaviourDesc.RepeatCount; ++i)
            {
                // RepeatedIndex is written to the shared arg before Clone, and arg is left holding
                // the last index after the loop.
                arg.RepeatedIndex = i;

                var localArg = arg.Clone();

                if (behaviourDesc.TargetDescription != null)
                {
                    // behaviour 별로 다시 타겟을 구해서
                    localArg.GetTargets(behaviourDesc.TargetDescription);
                }

                // Behaviour에 지정된 타겟 중에서, Debuff(Cc) 사용으로 작동이 불가능해진 대상은 제거.
                if (localArg.Targets != null)
                {
                    // 짜피 초기화니까. false면 리스트에서 제거.
                    localArg.ResetTargetApplyConfusedCc();

                    // 짜피 초기화니까. false면 리스트에서 제거.
                    if (behaviourDesc.TargetSideFilter == TargetSideTypeFlag.Ally || behaviourDesc.TargetSideFilter == TargetSideTypeFlag.Enemy)
                    {
                        localArg.ResetTargetApplyTeamSideFilter(behaviourDesc.TargetSideFilter);
                    }

                    if (behaviourDesc.TargetUnitObjectTypeFilter != UnitObjectTypeFlag.None)
                    {
                        localArg.ResetTargetApplyUnitObjectTypeFilter(behaviourDesc.TargetUnitObjectTypeFilter);
                    }
                }

                // Passing i as the repeat index means effects without
                // ShowEffectEveryRepeatedBehaviour appear only on the first iteration.
                // executingBehaviours is not passed here, so effects of repeated runs are not
                // added to it.
                if (behaviourDesc.EffectDescriptions != null && behaviourDesc.IsNeedSpecialProcessForEffectDescription() == false)
                {
                    ShowEffect(behaviourDesc, behaviourDesc.EffectDescriptions, localArg, i);
                }

                yield return SceneBase.ReqStartCoroutine(
                    ProcessExecuteInternal(behaviourDesc, localArg, executingBehaviours));
                
                // The end tick grows from the value captured before the loop: start + step, start
                // + 2 * step, and so on.
                repeatIntervalTickCount += tickCount;
                yield return NGameController.ProcessWaitEndTick(repeatIntervalTickCount);
            }
        }


        /// <summary>
        /// Starts one ProcessShowEffect coroutine per non-null description without waiting for any
        /// of them. When the repeat index is above zero, only descriptions with
        /// ShowEffectEveryRepeatedBehaviour are started. The coroutine is started whether or not
        /// executingBehaviours is given; the list only records it.
        /// </summary>
        private void ShowEffect(BehaviourDescription behaviourDesc, 
            IList<EffectDescription> effectDescs, 
            SkillSystem.Argument arg,
            int executeBehaviourRepeatIndex,
            IList<Tuple<IEnumerator, ActionBehaviour>> executingBehaviours = null)
        {
            for (int i = 0; i < effectDescs.Count; ++i)
            {
                if (effectDescs[i] == null)
                {
                    continue;
                }

                if (executeBehaviourRepeatIndex == 0 || effectDescs[i].ShowEffectEveryRepeatedBehaviour)
                {
                    var ienumerator = ProcessShowEffect(behaviourDesc, effectDescs[i], arg);
                    if (ienumerator != null && executingBehaviours != null)
                    {
                        executingBehaviours.Add(new Tuple<IEnumerator, ActionBehaviour>(ienumerator, null));
                    }

                    SceneBase.ReqStartCoroutine(ienumerator);
                }
            }
        }

        /// <summary>
        /// Waits the effect's own delay, scaled by the attack speed multiplier, and picks the
        /// team-colored path. It then spawns pooled effects one after another, yielding on each
        /// spawn. A failed load logs an error and ends the whole coroutine, so any remaining
        /// targets or offsets get no effect.
        /// </summary>
        private IEnumerator ProcessShowEffect(BehaviourDescription behaviourDesc,
            EffectDescription desc, 
            SkillSystem.Argument arg)
        {
            if (desc.DelaySeconds > 0)
            {
                var delaySeconds = desc.DelaySeconds * arg.AttackSpeedMultiplier;
                yield return NGameController.ProcessWaitSeconds(delaySeconds);
            }

            var path = desc.Path;
            
            if (desc.UseTeamColor)
            {
                if (arg.Actor.IsAlly == false)
                {
                    // For a non-ally actor, the last "_Ally" is cut off and "_Enemy" is appended:
                    // "Fx_Hit_Ally" and "Fx_Hit" both become "Fx_Hit_Enemy". An "_Ally" at index 0
                    // is not cut. Ally actors keep the path as written.
                    var idx = path.LastIndexOf("_Ally");
                    if (idx > 0)
                    {
                        path = path.Substring(0, idx);
                    }
                    path = string.Format("{0}{1}", path, "_Enemy");
                }
            }

            // Target-based effects spawn once per non-null target that passes
            // IsValidEffectDescription, each initialized with that target. With no targets,
            // nothing is spawned in this branch.
            if (desc.BasePositionType == BasePositionType.Target)
            {
                // 타겟이 0명이더라도 보여줘야 하는 이펙트가 있을 수 있음.
                if (arg.Targets != null && arg.Targets.Any())
                {
                    int count = arg.Targets.Count;

                    for (int i = 0; i < count; ++i)
                    {
                        NUnitObject target = arg.Targets[i];

                        if (target == null)
                        {
                            continue;
                        }

                        // Debuff 제거 등을 처리
                        if (NEffectComponent.IsValidEffectDescription(desc, arg.Actor, target))
                        {
                            Transform effectTf = null;
                            yield return SceneBase.ReqStartCoroutine(
                                NPoolManager.ProcessSpawnEffect(path, (t) => effectTf = t, true));

                            if (effectTf == null)
                            {
                                DebugEmpty.LogErrorFormat("ProcessShowEffect() Effect Load Failed. Path={0}", path);
                                yield break;
                            }

                            // Reuses the component if the spawned object already has one,
                            // otherwise adds it.
                            NEffectComponent effectComponent = effectTf.GetComponent<NEffectComponent>() ??
                                                               effectTf.gameObject.AddComponent<NEffectComponent>();

                            effectComponent.Init(
                                desc,
                                arg.Actor,
                                arg.SkillActionType,
                                target,
                                arg.Position,
                                arg.Direction);


                            // The list is created on the first spawn even for non-cancelable
                            // effects, but only cancelable ones are added, so CancelAction leaves
                            // the rest running.
                            if (this._effectComponentList == null)
                            {
                                this._effectComponentList = new List<NEffectComponent>();
                            }
                            if (desc.IsCancelable)
                            {
                                this._effectComponentList.Add(effectComponent);
                            }
                        }
                    }
                }
            }
            else
            {
                // Other base positions use only the first target, or null when there is none. They
                // spawn once, or RangeCountOfSkillEffect times when synced.
                var target = arg.Targets != null ? arg.Targets.FirstOrDefault() : null;

                // Debuff 제거 등을 처리
                if (NEffectComponent.IsValidEffectDescription(desc, arg.Actor, target))
                {
                    var castedBehaviour = behaviourDesc as BehaviourDescEffect;
                    // Only a BehaviourDescEffect can sync with the range count.
                    // OffsetsOfSkillEffect is indexed by i, so it must hold at least
                    // RangeCountOfSkillEffect entries. Example: a count of 3 spawns three effects,
                    // using offsets [0], [1] and [2].
                    if (castedBehaviour != null && castedBehaviour.IsSyncWithRangeCount)
                    {
                        // 이 behaviour가 공격범위의 개수와 sync를 맞추는 경우.
                        var rangeCount = castedBehaviour.RangeCountOfSkillEffect;
                        for (int i = 0; i < rangeCount; ++i)
                        {
                            Transform effectTf = null;
                            yield return SceneBase.ReqStartCoroutine(
                                NPoolManager.ProcessSpawnEffect(path, (t) => effectTf = t, true));

                            if (effectTf == null)
                            {
                                DebugEmpty.LogErrorFormat("ProcessShowEffect() Effect Load Failed. Path={0}", path);
                                yield break;
                            }

                            NEffectComponent effectComponent = effectTf.GetComponent<NEffectComponent>() ??
                                                               effectTf.gameObject.AddComponent<NEffectComponent>();

                            effectComponent.Init(
                                desc,
                                arg.Actor,
                                arg.SkillActionType,
                                target,
                                arg.Position,
                                arg.Direction,
                                castedBehaviour.OffsetsOfSkillEffect[i]);


                            if (this._effectComponentList == null)
                            {
                                this._effectComponentList = new List<NEffectComponent>();
                            }
                            if (desc.IsCancelable)
                            {
                                this._effectComponentList.Add(effectComponent);
                            }
                        }
                    }
                    else
                    {
                        // 스킬 이펙트의 갯수가 AttackObject 개수와 무관한 경우 그냥 1개만 출력한다.
                        Transform effectTf = null;

                        yield return SceneBase.ReqStartCoroutine(
                            NPoolManager.ProcessSpawnEffect(path, (t) => effectTf = t, true));

                        if (effectTf == null)
                        {
                            DebugEmpty.LogErrorFormat("ProcessShowEffect() Effect Load Failed. Path={0}", path);
                            yield break;
                        }

                        NEffectComponent effectComponent = effectTf.GetComponent<NEffectComponent>() ??
                                                           effectTf.gameObject.AddComponent<NEffectComponent>();

                        effectComponent.Init(
                            desc,
                            arg.Actor,
                            arg.SkillActionType,
                            target,
                            arg.Position,
                            arg.Direction);


                        if (this._effectComponentList == null)
                        {
                            this._effectComponentList = new List<NEffectComponent>();
                        }
                        if (desc.IsCancelable)
                        {
                            this._effectComponentList.Add(effectComponent);
                        }
                    }
                }
            }
        }

        #endregion Private or Protected Methods

        #region Abstract Methods

        /// <summary>
        /// BehaviourDescription에 따른 실제 작동 메서드.
        /// </summary>
        protected abstract IEnumerator ProcessExecuteInternal(BehaviourDescription behaviourDesc, SkillSystem.Argument arg, IList<Tuple<IEnumerator, ActionBehaviour>> executingBehaviours = null);

        #endregion Abstract Methods
    }
}
