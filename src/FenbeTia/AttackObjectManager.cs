/*
 * Spawns pooled attack objects for skill behaviours and hands each one its setup argument.
 * SpawnAttackObject queues a coroutine that does the work in order: it picks the pooled resource
 * by shape, waits for the pool spawn, sets the collision layer from the actor's side and the
 * skill's target flags, then calls Init on the NAttackObject. Init receives a new id and
 * OnDestroyed as the callback that returns the object to the pool. The id counter is static and
 * shared by every spawn, and Init resets it. NAttackSphere is the sphere variant; it can limit
 * hits to a horizontal cone in front of it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ObvaTro;

namespace FenbeTia
{
    public static class AttackObjectManager
    {
        /// <summary>
        /// Starts at 0, so the first id handed out before Init is called is 0.
        /// </summary>
        static int _nextAttackObjectId = 0;

        public static void Init()
        {
            _nextAttackObjectId = 1;
        }

        static int GetNextAttackObjectId()
        {
            // Post-increment returns the current value and then advances it, so after Init the ids
            // run 1, 2, 3 and so on.
            return _nextAttackObjectId++;
        }

        public static void SpawnAttackObject(BehaviourDescSpawnAttackObject behaviourDesc, Vector3 spawnPosition,
            Vector3 endPosition, Vector3 direction, SkillSystem.Argument skillArg, NUnitObject argShootTarget)
        {
            // The spawn runs as a coroutine because the pool spawn is awaited, so the attack
            // object does not exist yet when this method returns.
            SceneBase.ReqStartCoroutine(ProcessSpawnAttackObject(behaviourDesc, spawnPosition, endPosition,
                direction, skillArg, argShootTarget));
        }

        static System.Collections.IEnumerator ProcessSpawnAttackObject(BehaviourDescSpawnAttackObject behaviourDesc,
            Vector3 spawnPosition, Vector3 endPosition, Vector3 direction, SkillSystem.Argument skillArg,
            NUnitObject argShootTarget)
        {
            var param = new SpawnRequest
            {
                CategoryType = ResourceCategoryType.AttackObject
            };
            // Box and Chain both use the "AttackBox" pooled resource. Any other type only logs an
            // error, and the request keeps going.
            switch (behaviourDesc.AttackObjectDesc.AttackObjectType)
            {
                case AttackObjectType.Sphere:
                    param.Name = "AttackSphere";
                    break;
                case AttackObjectType.Box:
                case AttackObjectType.Chain:
                    param.Name = "AttackBox";
                    break;
                default:
                    DebugEmpty.LogErrorFormat("ProcessSpawnAttackObject",
                        "Invalid NAttackObject Type Found.", "AttackObjectType={0}",
                        behaviourDesc.AttackObjectDesc.AttackObjectType);
                    break;
            }

            // Waits for the pool coroutine to finish before the spawned transform is read from
            // param.Result.
            yield return SceneBase.ReqStartCoroutine(NPoolManager.ProcessSpawn(param, null, true));

            var tf = param.Result;
            var attackObjectGo = tf.gameObject;
            var actor = skillArg.Actor;

            attackObjectGo.layer = GetAttackObjectLayer(actor.gameObject.layer, skillArg);
            var attackObject = attackObjectGo.GetComponent<NAttackObject>();
            // Combines the behaviour description (shape, hit data, follow-up behaviours and base
            // positions) with the skill argument (actor, targets, buff data and target flags).
            // OnDestroyed is passed in so the object can hand itself back to the pool.
            var arg = new NAttackObject.Argument
            {
                Id = GetNextAttackObjectId(),
                Desc = behaviourDesc.AttackObjectDesc,
                HitDesc = behaviourDesc.HitDesc,
                BehaviourDescsOnCollision = behaviourDesc.BehaviourDescsOnCollision,
                BehaviourDescsOnDestroyed = behaviourDesc.BehaviourDescsOnDestroyed,
                BasePositionTypeOnCollision = behaviourDesc.BasePositionTypeOnCollision,
                BasePositionTypeOnDestroyed = behaviourDesc.BasePositionTypeOnDestroyed,
                Actor = actor,
                ActionType = skillArg.SkillActionType,
                SpellCardId = skillArg.SpellCardId,
                Targets = skillArg.Targets,
                UseDeterminedTargets = behaviourDesc.UseDeterminedTargets,
                SpawnPosition = spawnPosition,
                EndPosition = endPosition,
                Direction = direction,
                StatusDataOnBuffActionTime = skillArg.StatusDataOnBuffActionTime,
                BuffActionMultiplier = skillArg.BuffActionMultiplier,
                TargetSideTypeFlag = skillArg.TargetSideTypeFlag,
                TargetObjectTypeFlag = skillArg.TargetObjectTypeFlag,
                OnDestroyed = OnDestroyed,
                curTarget = argShootTarget,
                
            };

            attackObject.Init(arg);
        }

        public static void OnDestroyed(NAttackObject attackObject)
        {
            // Despawns under the same AttackObject category the object was spawned from.
            NPoolManager.Despawn(ResourceCategoryType.AttackObject, attackObject.Tf);
        }

        /// <summary>
        /// When both Ally and Enemy flags are set, the result is BothAttackObj whatever the actor's
        /// layer. For Enemy only, PlayerLeft maps to LeftAttackObj and PlayerRight to
        /// RightAttackObj. In every other case the mapping is mirrored. Any actor layer other than
        /// the two player layers throws ArgumentException unless both flags are set.
        /// </summary>
        static int GetAttackObjectLayer(int actorLayer, SkillSystem.Argument arg)
        {
            var containsAlly = (arg.TargetSideTypeFlag & TargetSideTypeFlag.Ally) != 0;
            var containsEnemy = (arg.TargetSideTypeFlag & TargetSideTypeFlag.Enemy) != 0;
            
            if (containsAlly && containsEnemy)
            {
                // ally and enemy both.
                return NConstant.Layer.BothAttackObj;
            }

            if (containsEnemy)
            {
                // only enemy.
                if (actorLayer == NConstant.Layer.PlayerLeft) return NConstant.Layer.LeftAttackObj;
                if (actorLayer == NConstant.Layer.PlayerRight) return NConstant.Layer.RightAttackObj;

                throw new ArgumentException("Invalid Layer");
            }

            // only ally
            if (actorLayer == NConstant.Layer.PlayerLeft) return NConstant.Layer.RightAttackObj;
            if (actorLayer == NConstant.Layer.PlayerRight) return NConstant.Layer.LeftAttackObj;

            throw new ArgumentException("Invalid Layer");
        }
    }

    public class NAttackSphere : NAttackObject
    {
        SphereCollider _collider;

        /// <summary>
        /// The collider is centred on the object, sized from SphereRadius and left disabled.
        /// SphereAngle is the full cone width and is halved here, so 90 gives 45 degrees on each
        /// side. The direction is taken from the transform's forward at init time.
        /// </summary>
        protected override void InitInternal(AttackObjectDescription desc)
        {
            _collider = GetComponent<SphereCollider>();
            _collider.center = Vector3.zero;
            _collider.radius = desc.SphereRadius;
            HalfAttackAngle = desc.SphereAngle * 0.5f;
            AttackDirection = Tf.forward;

            _collider.enabled = false;

            _radius = desc.SphereRadius;
        }

        /// <summary>
        /// The vector to the target is flattened onto the XZ plane before the unsigned angle is
        /// measured. A half-angle of 0 or less means no cone, so every target passes. Example: with
        /// a half-angle of 45, a target 30 degrees off the direction passes and one 60 degrees off
        /// fails.
        /// </summary>
        public static bool CheckTargetInAngle(NUnitObject target, Vector3 colliderPosition, float halfColliderAngle,
            Vector3 colliderDirection)
        {
            if (halfColliderAngle <= 0f) return true;

            var vecToTarget = new Vector3(target.Position.x - colliderPosition.x, 0f,
                target.Position.z - colliderPosition.z);
            var angle = Vector3.Angle(colliderDirection, vecToTarget);
            return angle <= halfColliderAngle;
        }

        public override bool IsValidTarget(NUnitObject target)
        {
            // The base checks run first, and the cone can only reject more targets.
            if (!base.IsValidTarget(target)) return false;

            return CheckTargetInAngle(target, Tf.position, HalfAttackAngle, AttackDirection);
        }

        void OnDrawGizmos()
        {
            if (!Initialized) return;

            Gizmos.color = Color.green;
            // Drawing uses the object's local matrix, so the collider centre is placed at the
            // object itself.
            Gizmos.matrix = Tf.localToWorldMatrix;

            if (HalfAttackAngle > 0f)
            {
                var dir = new Vector3(AttackDirection.x, 0f, AttackDirection.z);
                
                // Two lines, each one radius long, at plus and minus the half-angle mark the edges
                // of the cone.
                var c1 = UnityUtility.GetRotatedVector3(dir, HalfAttackAngle) * _collider.radius;
                var c2 = UnityUtility.GetRotatedVector3(dir, -HalfAttackAngle) * _collider.radius;
                
                
                Gizmos.DrawLine(_collider.center, c1);
                Gizmos.DrawLine(_collider.center, c2);
                Gizmos.DrawWireSphere(_collider.center, _collider.radius);
            }
            else { Gizmos.DrawWireSphere(_collider.center, _collider.radius); }
        }
    }
}
