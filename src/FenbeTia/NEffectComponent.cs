/*
 * Pooled effect object that places itself from an EffectDescription, then follows, moves, turns
 * and stretches each frame until its tick-based lifetime runs out or the battle ends. OnEnable
 * clears Initialized and the despawn flag, so each reuse is set up again by Init, which sets
 * position, direction, scale, speed and the despawn tick. Update reads the Parent, Description and
 * MoveSpeed values that Init stored. Particle start sizes are scaled with the effect and kept in
 * ParticleSizeMap, so UpdateScale can rescale from the originals and Despawn can restore them
 * before the object goes back to the pool.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using ObvaTro;

namespace FenbeTia
{
    public class NEffectComponent : MonoBehaviour
    {
        protected EffectDescription Description;

        protected NUnitObject Actor;
        protected NUnitObject Target;
        /// <summary>
        /// Set only when the effect follows a unit without a bone; Update then pins the effect to
        /// that unit each frame. Null means the effect moves along its own forward.
        /// </summary>
        protected NUnitObject Parent;
        protected Vector3 Position;

        protected bool Initialized;
        protected float MoveSpeed;

        /// <summary>
        /// Game-control tick at which Update despawns the effect; 0 disables the timed check.
        /// </summary>
        private int _destroyTickCount;
        /// <summary>
        /// Stops Despawn from running twice within one use of the pooled object.
        /// </summary>
        private bool _despawned;

        /// <summary>
        /// Original start size per particle system, recorded in Init, so scaling is always applied
        /// to the original and never compounds.
        /// </summary>
        protected IDictionary<ScalableParticleSystem, float> ParticleSizeMap = new Dictionary<ScalableParticleSystem, float>();

        public Transform Tf { get; private set; }

        protected virtual void Awake()
        {
            Tf = transform;
        }

        private void OnEnable()
        {
            Initialized = false;
            _despawned = false;
        }

        /// <summary>
        /// Selects the parent the same way Init does, then checks that its unit type belongs to the
        /// description's parent type flag. No parent, or a flag of None, passes. An unknown parent
        /// type throws.
        /// </summary>
        public static bool IsValidEffectDescription(EffectDescription desc, NUnitObject actor, NUnitObject target)
        {
            NUnitObject parent;

            switch (desc.ParentType)
            {
            case ParentType.None:
                parent = null;
                break;
            case ParentType.Actor:
                parent = actor;
                break;
            case ParentType.Target:
                parent = target;
                break;
            default:
                throw new ArgumentOutOfRangeException();
            }
            if (parent != null)
            {
                UnitObjectTypeFlag targetType = desc.ParentObjectType;
                if (targetType == UnitObjectTypeFlag.None)
                {
                    return true;
                }

                return parent.UnitObjectType.IsBelongTo(targetType);
            }

            return true;
        }

        public virtual void Init(EffectDescription desc, NUnitObject actor, SkillActionType argActionType, NUnitObject target, Vector3 position,
                                 Vector3 direction, Vector3? newOffset = null)
        {
            Description = desc;
            Actor = actor;
            Target = target;
            Position = position;

            UnityUtility.EnableTrailRenderersInChildren(gameObject);

            NUnitObject parent;

            switch (desc.ParentType)
            {
            case ParentType.None:
                parent = null;
                break;
            case ParentType.Actor:
                parent = Actor;
                break;
            case ParentType.Target:
                parent = Target;
                break;
            default:
                throw new ArgumentOutOfRangeException();
            }

            // With no parent, the effect is placed once from a base position and direction. With a
            // parent, it either follows the unit or is attached to a named bone.
            if (parent == null)
            {
                Parent = null;
                Vector3 basePosition;

                switch (desc.BasePositionType)
                {
                case BasePositionType.Actor:
                    basePosition = actor.Position;
                    break;
                case BasePositionType.Target:
                    if (Target == null)
                    {
                        throw new Exception("BasePositionType target not exists");
                    }

                    basePosition = Target.Position;
                    break;
                case BasePositionType.Position:
                    basePosition = position;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
                }

                Vector3 baseDirection;
                switch (desc.BaseDirectionType)
                {
                case BaseDirectionType.Actor:
                    // When the base position coincides with the actor, the normalized vector is
                    // zero, so the team forward is used instead.
                    baseDirection = (actor.Position - basePosition).normalized;
                    if (baseDirection.magnitude < 0.1f)
                    {
                        baseDirection = actor.TeamForward;
                    }
                    break;
                case BaseDirectionType.Forward:
                    baseDirection = actor.Tf.forward;
                    break;
                case BaseDirectionType.TeamForward:
                    baseDirection = actor.TeamForward;
                    break;
                case BaseDirectionType.Target:
                    if (Target == null)
                    {
                        throw new Exception("BaseDirectionType target not exists");
                    }
                    baseDirection = (Target.Position - basePosition).normalized;
                    if (baseDirection.magnitude < 0.1f)
                    {
                        baseDirection = actor.TeamForward;
                    }
                    break;
                case BaseDirectionType.None:
                case BaseDirectionType.UserInput:
                case BaseDirectionType.Inherited:
                    // These three types take the direction passed in by the caller.
                    baseDirection = direction;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
                }

                // Type None leaves the transform's current forward unchanged. All other types
                // apply the description's Euler rotation to the base direction.
                if (desc.BaseDirectionType != BaseDirectionType.None)
                {
                    Vector3 modifiedDirection = Quaternion.Euler(desc.Rotation) * baseDirection.normalized;

                    Tf.forward = modifiedDirection;
                }

                Vector3 offset = !newOffset.HasValue ? desc.Offset : newOffset.Value;
                // The offset is rotated from the world forward frame into the effect's facing. An
                // offset of (0, 0, 1) with the effect facing +X puts it one unit along +X from the
                // base position.
                Tf.position = basePosition + (Quaternion.FromToRotation(Vector3.forward, Tf.forward) * offset);
            }
            else
            {
                if (string.IsNullOrEmpty(desc.BoneName))
                {
                    Tf.position = parent.Position;
                    Tf.forward = parent.Tf.forward;

                    Parent = parent;
                }
                else
                {
                    // Bone-attached effects are reparented and keep Parent null, so Update treats
                    // them like free effects and moves them along forward by MoveSpeed.
                    Tf.SetParent(parent.Tf.FindChild(desc.BoneName, true));
                    Tf.localPosition = desc.Offset;
                    Tf.localRotation = Quaternion.identity;

                    Parent = null;
                }
            }

            Vector3 scale;

            switch (desc.ScaleType)
            {
            case ScaleType.Fixed:
                scale = Vector3.one * desc.Scale;
                break;
            case ScaleType.ToActor:
                // Distance scaling stretches only Z, so the effect's length reaches from its
                // position to the actor, target or point.
                scale = new Vector3(1, 1, UnityUtility.GetDistance(Tf.position, actor.Position));
                break;
            case ScaleType.ToTarget:
                if (Target == null)
                {
                    throw new Exception("ScaleType target not exists");
                }
                scale = new Vector3(1, 1, UnityUtility.GetDistance(Tf.position, Target.Position));
                break;
            case ScaleType.ToPosition:
                scale = new Vector3(1, 1, UnityUtility.GetDistance(Tf.position, position));
                break;
            default:
                throw new ArgumentOutOfRangeException();
            }

            Tf.localScale = scale;

            foreach (ScalableParticleSystem ps in GetComponentsInChildren<ScalableParticleSystem>())
            {
                ParticleSizeMap[ps] = ps.StartSize;
                // Particle start size follows the Z scale: a distance of 4 turns a start size of
                // 0.5 into 2.
                ps.StartSize *= scale.z;
            }

            MoveSpeed = desc.MoveSpeed;

            float durationSeconds = desc.DurationSeconds;
            // A non-positive duration despawns the effect at once and returns with Initialized
            // still false.
            if (durationSeconds <= 0.0f)
            {
                DebugEmpty.LogErrorFormat("Init() Duration can't be 0 Name={0}", name);
                Despawn();
                return;
            }

            // The lifetime comes from GetDurationSeconds at the actor's level and is passed to
            // GetGameControlTick to get the despawn tick.
            _destroyTickCount = NGameController.GetGameControlTick(desc.GetDurationSeconds(actor.UnitLevel));

            Initialized = true;
        }

        /// <summary>
        /// Re-aims the effect each frame when RotateOnUpdate is set. It uses the same direction
        /// rules as Init but measures from the effect's current position; the caller-direction
        /// types keep the current forward.
        /// </summary>
        protected void UpdateRotation()
        {
            EffectDescription desc = Description;
            if (!desc.RotateOnUpdate) return;

            Vector3 baseDirection;

            switch (desc.BaseDirectionType)
            {
            case BaseDirectionType.Actor:
                baseDirection = (Actor.Position - Tf.position).normalized;
                if (baseDirection.magnitude < 0.1f)
                {
                    baseDirection = Actor.TeamForward;
                }
                break;
            case BaseDirectionType.Forward:
                baseDirection = Actor.Tf.forward;
                break;
            case BaseDirectionType.TeamForward:
                baseDirection = Actor.TeamForward;
                break;
            case BaseDirectionType.Target:
                if (Target == null)
                {
                    throw new Exception("BaseDirectionType update target not exists");
                }
                baseDirection = (Target.Position - Tf.position).normalized;
                if (baseDirection.magnitude < 0.1f)
                {
                    baseDirection = Actor.TeamForward;
                }
                break;
            case BaseDirectionType.None:
            case BaseDirectionType.UserInput:
            case BaseDirectionType.Inherited:
                baseDirection = Tf.forward;
                break;
            default:
                throw new ArgumentOutOfRangeException();
            }

            if (desc.BaseDirectionType != BaseDirectionType.None)
            {
                Vector3 modifiedDirection = Quaternion.Euler(desc.Rotation) * baseDirection.normalized;

                Tf.forward = modifiedDirection;
            }
        }

        /// <summary>
        /// Recomputes the scale each frame when ScaleOnUpdate is set, sizing particles from the
        /// recorded originals rather than their current sizes.
        /// </summary>
        protected void UpdateScale()
        {
            EffectDescription desc = Description;
            if (!desc.ScaleOnUpdate) return;

            Vector3 scale;

            switch (desc.ScaleType)
            {
            case ScaleType.Fixed:
                scale = Vector3.one * desc.Scale;
                break;
            case ScaleType.ToActor:
                scale = new Vector3(1, 1, UnityUtility.GetDistance(Tf.position, Actor.Position));
                break;
            case ScaleType.ToTarget:
                if (Target == null)
                {
                    throw new Exception("ScaleType update target not exists");
                }
                scale = new Vector3(1, 1, UnityUtility.GetDistance(Tf.position, Target.Position));
                break;
            case ScaleType.ToPosition:
                scale = new Vector3(1, 1, UnityUtility.GetDistance(Tf.position, Position));
                break;
            default:
                throw new ArgumentOutOfRangeException();
            }

            Tf.localScale = scale;

            foreach (ScalableParticleSystem ps in GetComponentsInChildren<ScalableParticleSystem>())
            {
                ps.StartSize = ParticleSizeMap[ps] * scale.z;
            }
        }

        protected virtual void Update()
        {
            if (Parent == null)
            {
                // Lerping from p toward p + forward * MoveSpeed by deltaTime moves MoveSpeed units
                // per second. For example, speed 5 at 0.02 s per frame moves the effect 0.1 units.
                Tf.position = Vector3.Lerp(Tf.position, Tf.position + (Tf.forward * MoveSpeed), Time.deltaTime);
            }
            else
            {
                // Followed effects sit at the parent's position plus Description.Offset turned
                // into the parent's facing.
                Tf.position = Parent.Position +
                              (Quaternion.FromToRotation(Vector3.forward, Parent.Tf.forward) * Description.Offset);
            }

            UpdateRotation();
            UpdateScale();

            // Leaving battle despawns the effect regardless of the tick.
            if (NGameController.IsOutOfBattle
                || _destroyTickCount != 0 && NGameController.GameControlTick >= _destroyTickCount)
            {
                Despawn();
            }
        }

        public virtual void Despawn()
        {
            if (_despawned)
            {
                return;
            }

            // Restores the original particle sizes before pooling, so the next Init starts from
            // unscaled values.
            foreach (var pair in ParticleSizeMap)
            {
                pair.Key.StartSize = pair.Value;
            }
            ParticleSizeMap.Clear();

            NPoolManager.DespawnEffect(Tf);

            _despawned = true;
            _destroyTickCount = 0;
        }
    }
}
