/*
 * Defines the crowd-control description classes read from JSON, and the runtime record for one
 * applied crowd control. The base description's constructor sets Type from the runtime subclass
 * through GetCrowdControlType, so Type comes from the class and not from the data.
 * CrowdControlData stores its expiry as an absolute game-control tick. Update sets or extends that
 * expiry and shows effects. OnFixedUpdate checks Active and, once the record has expired, despawns
 * its effects and raises OnRemoved. Effects are spawned by coroutines into a list shared with
 * HideEffect, so hiding them can interrupt effects that are still waiting to appear.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace FenbeTia
{
    public class CrowdControlDescConfuesd : CrowdControlDescription
    {
        public float MoveSpeedFactor;

        public CrowdControlDescConfuesd()
        {
        }
    }

    public class CrowdControlDescFeared : CrowdControlDescription
    {
        public float MoveSpeedFactor;

        public CrowdControlDescFeared()
        {
        }
    }

    public class CrowdControlDescForceMove : CrowdControlDescription
    {
        public float MoveHeight;
        public float MoveDistance;
        public float MoveDurationSeconds;

        public CcDirectionType MoveDirectionType;

        public CrowdControlDescForceMove()
        {
        }
    }

    public class CrowdControlDescFrozen : CrowdControlDescription
    {
        public CrowdControlDescFrozen()
        {
        }
    }

    /// <summary>
    /// Inherits the force-move height, distance, duration and direction fields, and adds the Target
    /// choice.
    /// </summary>
    public class CrowdControlDescGrabAirborne : CrowdControlDescForceMove
    {
        public enum GrabTarget
        {
            Actor,
            Position,
        }

        public GrabTarget Target;

        public CrowdControlDescGrabAirborne()
        {
        }
    }

    public class CrowdControlDescHidden : CrowdControlDescription
    {
        public CrowdControlDescHidden()
        {
        }
    }

    public class CrowdControlDescImmortal : CrowdControlDescription
    {
        public CrowdControlDescImmortal()
        {
        }
    }
    public class CrowdControlDescNoneShaderChangeImmortal : CrowdControlDescription
    {
        public CrowdControlDescNoneShaderChangeImmortal()
        {
        }
    }

    public class CrowdControlDescInvincible : CrowdControlDescription
    {
        public CrowdControlDescInvincible()
        {
        }
    }

    public class CrowdControlDescPause : CrowdControlDescription
    {
        public CrowdControlDescPause()
        {
        }
    }

    public class CrowdControlDescPolymorphed : CrowdControlDescription
    {
        public int PolymorphUnitId;
        public BehaviourDescription[] BehaviourDescsOnCancel;

        public CrowdControlDescPolymorphed()
        {
        }
    }

    public class CrowdControlDescRetreat : CrowdControlDescription
    {
        public float MoveSpeedFactor;
        /// <summary>
        /// When the JSON omits this field, the initializer value of 15 stays, because the
        /// constructor runs before the fields are filled.
        /// </summary>
        public float MinimumRetreatDistance = 15f;

        public CrowdControlDescRetreat()
        {
        }
    }

    public class CrowdControlDescription
    {
        /// <summary>
        /// Never read from or written to JSON. The constructor sets it from the concrete class.
        /// </summary>
        [JsonIgnore] public CrowdControlType Type;
        public float DurationSeconds;
        public float DurationLevelAdd;
        public float DurationMax;

        /// <summary>
        /// The deserializer uses this parameterless constructor. Because it runs on the derived
        /// object, GetCrowdControlType sees the concrete subclass. The empty subclass constructors
        /// rely on this.
        /// </summary>
        [JsonConstructor]
        public CrowdControlDescription()
        {
            Type = this.GetCrowdControlType();
        }

        /// <summary>
        /// The duration grows linearly from level 1: DurationSeconds + DurationLevelAdd * (level -
        /// 1). Example: base 2, add 0.5 and level 5 gives 4 seconds, and with DurationMax 3 the
        /// result is 3. A DurationMax of 0 or less leaves the value uncapped. Levels below 1 bring
        /// it under the base.
        /// </summary>
        public float GetDurationSeconds(int argLevel)
        {
            var ret = DurationSeconds + DurationLevelAdd * (argLevel - 1);
            if (DurationMax > 0f)
            {
                ret = Mathf.Min(DurationMax, ret);
            }

            return ret;
        }
    }

    public class CrowdControlDescCharged : CrowdControlDescription
    {
        public float MoveSpeedFactor;

        public CrowdControlDescCharged()
        {
        }
    }

    public class CrowdControlDescAiming : CrowdControlDescription
    {
        public TargetDescription ActorDescriptionForAiming;

        public CrowdControlDescAiming()
        {
        }
    }

    public class CrowdControlDescAirborne : CrowdControlDescForceMove
    {
        public CrowdControlDescAirborne()
        {
        }
    }

    public class CrowdControlDescKnockBackAirborne : CrowdControlDescForceMove
    {
        public CrowdControlDescKnockBackAirborne()
        {
        }
    }

    public class CrowdControlDescReverseKnockBackAirborne : CrowdControlDescForceMove
    {
        public CrowdControlDescReverseKnockBackAirborne()
        {
        }
    }

    public static class CrowdControlDescriptionExtension
    {
        /// <summary>
        /// Each `is` test also matches subclasses, but no checked class derives from another
        /// checked class, so the order of the tests does not change the result. A plain
        /// CrowdControlDescForceMove or a base CrowdControlDescription falls through to None.
        /// </summary>
        public static CrowdControlType GetCrowdControlType(this CrowdControlDescription ccDesc)
        {
            if (ccDesc is CrowdControlDescPause)
                return CrowdControlType.Pause;
            if (ccDesc is CrowdControlDescFrozen)
                return CrowdControlType.Frozen;
            if (ccDesc is CrowdControlDescConfuesd)
                return CrowdControlType.Confused;
            if (ccDesc is CrowdControlDescStoned)
                return CrowdControlType.Stoned;
            if (ccDesc is CrowdControlDescReverseKnockBackAirborne)
                return CrowdControlType.ReverseKnockBackAirborne;
            if (ccDesc is CrowdControlDescGrabAirborne)
                return CrowdControlType.GrabAirborne;
            if (ccDesc is CrowdControlDescAirborne)
                return CrowdControlType.Airborne;
            if (ccDesc is CrowdControlDescKnockBackAirborne)
                return CrowdControlType.KnockBackAirborne;
            if (ccDesc is CrowdControlDescStun)
                return CrowdControlType.Stun;
            if (ccDesc is CrowdControlDescSleep)
                return CrowdControlType.Sleep;
            if (ccDesc is CrowdControlDescPolymorphed)
                return CrowdControlType.Polymorphed;
            if (ccDesc is CrowdControlDescSilenced)
                return CrowdControlType.Silenced;
            if (ccDesc is CrowdControlDescFeared)
                return CrowdControlType.Feared;
            if (ccDesc is CrowdControlDescCharged)
                return CrowdControlType.Charged;
            if (ccDesc is CrowdControlDescRetreat)
                return CrowdControlType.Retreat;
            if (ccDesc is CrowdControlDescHidden)
                return CrowdControlType.Hidden;
            if (ccDesc is CrowdControlDescImmortal)
                return CrowdControlType.Immortal;
            if (ccDesc is CrowdControlDescNoneShaderChangeImmortal)
                return CrowdControlType.NoneShaderChangeImmortal;
            if (ccDesc is CrowdControlDescInvincible)
                return CrowdControlType.Invincible;
            if (ccDesc is CrowdControlDescUnStoppable)
                return CrowdControlType.UnStoppable;
            if (ccDesc is CrowdControlDescTaunted)
                return CrowdControlType.Taunted;
            if (ccDesc is CrowdControlDescAiming)
                return CrowdControlType.Aiming;
            if (ccDesc is CrowdControlDescSiege)
                return CrowdControlType.Siege;
            if (ccDesc is CrowdControlDescUnTargetable)
                return CrowdControlType.UnTargetable;

            return CrowdControlType.None;
        }
    }

    public class CrowdControlDescSiege : CrowdControlDescription
    {
        public CrowdControlDescSiege()
        {
        }
    }

    public class CrowdControlDescSilenced : CrowdControlDescription
    {
        public CrowdControlDescSilenced()
        {
        }
    }

    public class CrowdControlDescSleep : CrowdControlDescription
    {
        public float TickSeconds;
        public float HealPercentage;

        public CrowdControlDescSleep()
        {
        }
    }

    public class CrowdControlDescStoned : CrowdControlDescription
    {
        public CrowdControlDescStoned()
        {
        }
    }

    public class CrowdControlDescStun : CrowdControlDescription
    {
        public CrowdControlDescStun()
        {
        }
    }

    public class CrowdControlDescTaunted : CrowdControlDescription
    {
        public CrowdControlDescTaunted()
        {
        }
    }

    public class CrowdControlDescUnStoppable : CrowdControlDescription
    {
        /// <summary>
        /// Stays true when the JSON omits the field.
        /// </summary>
        public bool SetEmissionColor = true;

        public CrowdControlDescUnStoppable()
        {
        }
    }

    public class CrowdControlDescUnTargetable : CrowdControlDescription
    {
        public CrowdControlDescUnTargetable()
        {
        }
    }

    public class CrowdControlData
    {
        /// <summary>
        /// Raised by OnFixedUpdate with the description's Type once the record is no longer active.
        /// </summary>
        public Action<CrowdControlType> OnRemoved;

        public BehaviourDescCrowdControl BehaviourDesc { get; protected set; }
        public CrowdControlDescription CrowdControlDescription { get; protected set; }
        public NUnitObject Actor { get; protected set; }
        /// <summary>
        /// ShowEffect reads this; with no target, no effects are spawned.
        /// </summary>
        public NUnitObject Target;

        /// <summary>
        /// The absolute tick at which the crowd control expires; 0 means it was never applied.
        /// </summary>
        private int _durationTickCount;
        /// <summary>
        /// The last computed duration, used as the divisor in RemainProgress.
        /// </summary>
        private float _durationSeconds;

        /// <summary>
        /// Holds transforms added by ProcessShowEffect; HideEffect empties it, and pending
        /// coroutines check it.
        /// </summary>
        private readonly IList<Transform> _effectTfs = new List<Transform>();

        public bool Active
        {
            get
            {
                // The record is inactive if it was never applied or once the current tick reaches
                // the expiry. Taunted and Aiming also end early when their actor is dead or
                // despawned.
                if (_durationTickCount == 0 || NGameController.GameControlTick >= _durationTickCount)
                    return false;

                if (CrowdControlDescription.Type == CrowdControlType.Taunted &&
                    Actor.IsDeadOrDespawned)
                    return false;
                if (CrowdControlDescription.Type == CrowdControlType.Aiming &&
                    Actor.IsDeadOrDespawned)
                    return false;

                return true;
            }
        }

        public float RemainTime
        {
            get
            {
                if (!Active) return 0f;

                // Remaining ticks times Time.fixedDeltaTime. Example: 25 ticks left at 0.02 gives
                // 0.5 seconds.
                return (_durationTickCount - NGameController.GameControlTick) * Time.fixedDeltaTime;
            }
        }

        /// <summary>
        /// The share of the most recently computed duration that is still left.
        /// </summary>
        public float RemainProgress => RemainTime / _durationSeconds;

        /// <summary>
        /// The duration uses the actor's level, or 1 when there is no actor.
        /// </summary>
        public void Update(BehaviourDescCrowdControl desc, NUnitObject actor)
        {
            BehaviourDesc = desc;
            CrowdControlDescription = desc.Desc;
            Actor = actor;

            _durationSeconds = CrowdControlDescription.GetDurationSeconds(Actor != null ? Actor.UnitLevel : 1);

            var showEffectAgainLikeFirst = false;
            if (_durationTickCount == 0)
            {
                // The result is compared with the current tick elsewhere, so it is stored as an
                // absolute expiry tick; a first application always shows effects fresh.
                _durationTickCount = NGameController.GetGameControlTick(_durationSeconds);
                showEffectAgainLikeFirst = true;
            }
            else if (NGameController.GameControlTick < _durationTickCount)
            {
                // Re-applying while still active refreshes the expiry instead of adding to it: the
                // later of the two expiries wins. Example: an expiry at tick 100 with a new one at
                // tick 90 keeps 100, and only effects marked ShowEffectEveryRepeatedBehaviour are
                // shown again. Once the record has expired, neither branch runs and the expiry is
                // left unchanged.
                var tickCount = NGameController.GetGameControlTick(_durationSeconds);
                if (_durationTickCount < tickCount)
                {
                    _durationTickCount = tickCount;
                    showEffectAgainLikeFirst = true;
                }
            }

            ShowEffect(showEffectAgainLikeFirst);
        }

        protected void ShowEffect(bool showEffectAgainLikeFirst)
        {
            // On a fresh or extended application, the existing effects are despawned first so they
            // start over.
            if (showEffectAgainLikeFirst)
                HideEffect();

            var arg = new SkillSystem.Argument
            {
                Actor = Actor,
                Targets = new[] { Target }
            };
            var effectDescs = BehaviourDesc.EffectDescriptions;
            if (effectDescs != null)
            {
                for (var i = 0; i < effectDescs.Length; ++i)
                {
                    var effectDesc = effectDescs[i];
                    // On a repeat that does not extend the expiry, only effects marked to show on
                    // every repeated behaviour are spawned.
                    if (effectDesc == null || !showEffectAgainLikeFirst && !effectDesc.ShowEffectEveryRepeatedBehaviour)
                        continue;

                    if (Target == null || !NEffectComponent.IsValidEffectDescription(effectDesc, arg.Actor, Target))
                        continue;

                    SceneBase.ReqStartCoroutine(ProcessShowEffect(effectDesc, arg, Target));
                }
            }
        }

        /// <summary>
        /// The argument built in ShowEffect sets only Actor and Targets. So AttackSpeedMultiplier,
        /// SkillActionType, Position and Direction keep SkillSystem.Argument's default values here.
        /// </summary>
        System.Collections.IEnumerator ProcessShowEffect(EffectDescription desc, SkillSystem.Argument arg,
            NUnitObject target)
        {
            Transform tf = null;
            yield return SceneBase.ReqStartCoroutine(NPoolManager.ProcessSpawnEffect(
                desc.Path, rhs => { tf = rhs; }, true));

            // Registered before the delay so that a HideEffect during the wait can return it to
            // the pool.
            _effectTfs.Add(tf);

            if (desc.DelaySeconds > 0f)
            {
                var delaySeconds = desc.DelaySeconds * arg.AttackSpeedMultiplier;
                yield return NGameController.ProcessWaitSeconds(delaySeconds);
            }

            // A HideEffect during the delay has already returned the effect to the pool.
            if (!_effectTfs.Contains(tf))
                yield break;

            // The target died or was despawned during the spawn or the delay, so the effect is
            // untracked and pooled instead of being attached.
            if (target.IsDeadOrDespawned)
            {
                _effectTfs.Remove(tf);
                NPoolManager.DespawnEffect(tf);
                yield break;
            }

            // A pooled effect object may not have the component yet; it is added once and reused
            // on later spawns.
            var effectComp = tf.GetComponent<NEffectComponent>();
            if (effectComp == null)
                effectComp = tf.gameObject.AddComponent<NEffectComponent>();
            effectComp.Init(desc, arg.Actor, arg.SkillActionType, target, arg.Position, arg.Direction, null);
        }

        /// <summary>
        /// Effects with an NEffectComponent despawn through it, and bare ones, such as those still
        /// in their delay, go straight to the pool. Clearing the list makes pending
        /// ProcessShowEffect coroutines stop at their Contains check.
        /// </summary>
        public void HideEffect()
        {
            foreach (var effectTf in _effectTfs)
            {
                var effectComp = effectTf.GetComponent<NEffectComponent>();
                if (effectComp != null)
                    effectComp.Despawn();
                else
                    NPoolManager.DespawnEffect(effectTf);
            }

            _effectTfs.Clear();
        }

        public void OnFixedUpdate()
        {
            // While inactive, every call hides the effects again and raises OnRemoved, until the
            // caller stops calling it.
            if (Active)
                return;

            HideEffect();

            OnRemoved?.Invoke(CrowdControlDescription.Type);
        }
    }
}
