using System;
using System.ComponentModel;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace FenbeTia
{
    /// <summary>
    /// [Attack] 발사체 쏘기
    /// </summary>
    public class BehaviourDescSpawnAttackObject : BehaviourDescription
    {
        /// <summary>
        /// AttackObject 들이 TargetDescription를 무시하고 DestinationType 내에 따를 것인가?
        /// </summary>
        public bool UseDeterminedTargets;

        /// <summary>
        /// 한명의 UseDeterminedTarget에 줄 AttackObject 갯수
        /// </summary>
        public int spawnCountToEachTarget;
        
        // AttackObject 갯수만큼 Effect 생성할지 안할지.
        // true -> 현재 공격의 Range 갯수 만큼 이펙트 보여줌
        public bool IsSyncWithRangeCount;
        // 스킬이펙트 갯수
        public int RangeCountOfSkillEffect;
        // 스킬이펙트 공격범위 갯수별 Offset
        public Vector3[] OffsetsOfSkillEffect;

        public AttackObjectDescription AttackObjectDesc;                // 공격하는 물체의 정의 (attackInfo)
        public HitDescription HitDesc;                                  // 공격하는 물체가 스탯으로 공격할때의 정의 (hitInfo)

        public BehaviourDescription[] BehaviourDescsOnCollision;        // You Want At CollisionPoint on Attack Object
        public BehaviourDescription[] BehaviourDescsOnDestroyed;        // You Want At BehaviourDescsOnDestroyedPoint on Attack Object

        /// <summary>
        /// BehaviourDescsOnCollision 가 추가될 Position 정보 (기본적으로는 충돌 대상에게 붙음)
        /// </summary>
        [DefaultValue(ColliderBasePositionType.CollisionPosition)]
        public ColliderBasePositionType BasePositionTypeOnCollision = ColliderBasePositionType.CollisionPosition;

        /// <summary>
        /// BehaviourDescsOnDestroyed 가 추가될 Position 정보
        /// </summary>
        [DefaultValue(ColliderBasePositionType.CollisionPosition)]
        public ColliderBasePositionType BasePositionTypeOnDestroyed = ColliderBasePositionType.CollisionPosition;      

        public FloatingTextDescription FloatingTextDesc; // FloatingText 정의

        /// <summary>
        /// Both sub-descriptions start non-null, so GetBasePosition and GetBaseDirection can read
        /// AttackObjectDesc directly.
        /// </summary>
        public BehaviourDescSpawnAttackObject()
        {
            AttackObjectDesc = new AttackObjectDescription();
            HitDesc = new HitDescription();
        }

        /// <summary>
        /// Uses the first target, or null when there are none. In Target mode that makes the result
        /// null.
        /// </summary>
        public Vector3? GetBasePosition(SkillSystem.Argument arg)
        {
            var target = arg.Targets != null ? arg.Targets.FirstOrDefault() : null;
            return GetBasePosition(arg, target);
        }

        /// <summary>
        /// Returns null only in Target mode without a target, so callers must handle a missing
        /// position. Unknown enum values throw instead of defaulting.
        /// </summary>
        public Vector3? GetBasePosition(SkillSystem.Argument arg, NUnitObject target)
        {
            var actor = arg.Actor;

            switch (AttackObjectDesc.BasePositionType)
            {
                case BasePositionType.Actor:
                    return actor.Position;
                case BasePositionType.Target:
                    if (target == null)
                    {
                        return null;
                    }
                    return target.Position;
                case BasePositionType.Position:
                    return arg.Position;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Convenience overload that uses the first target, as GetBasePosition does.
        /// </summary>
        public Vector3? GetBaseDirection(SkillSystem.Argument arg, Vector3 basePosition)
        {
            var target = arg.Targets != null ? arg.Targets.FirstOrDefault() : null;
            return GetBaseDirection(arg, basePosition, target);
        }

        /// <summary>
        /// Returns null only for Target mode without a target. Actor and Target results are
        /// normalized, and UserInput and Inherited pass arg.Direction through unchanged.
        /// </summary>
        public Vector3? GetBaseDirection(SkillSystem.Argument arg, Vector3 basePosition, NUnitObject target)
        {
            var actor = arg.Actor;

            switch (AttackObjectDesc.BaseDirectionType)
            {
                case BaseDirectionType.Actor:
                    // A vector under 0.1 in length gives no usable heading when normalized, so
                    // TeamForward is used instead.
                    var directionFromActor = UnityUtility.GetDirection(basePosition, actor.Position);
                    // if nearly same to base position.
                    if (directionFromActor.magnitude < 0.1f)
                    {
                        directionFromActor = actor.TeamForward;
                    }
                    return directionFromActor.normalized;
                case BaseDirectionType.Forward:
                    return actor.Tf.forward;
                case BaseDirectionType.TeamForward:
                    return actor.TeamForward;
                case BaseDirectionType.Target:
                    if (target == null)
                    {
                        return null;
                    }
                    // Same fallback as the Actor case: a target standing on the base position
                    // falls back to TeamForward.
                    var directionFromTarget = UnityUtility.GetDirection(basePosition, target.Position);
                    // if nearly same to base position.
                    if (directionFromTarget.magnitude < 0.1f)
                    {
                        directionFromTarget = actor.TeamForward;
                    }
                    return directionFromTarget.normalized;
                case BaseDirectionType.UserInput:
                case BaseDirectionType.Inherited:
                    return arg.Direction;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
