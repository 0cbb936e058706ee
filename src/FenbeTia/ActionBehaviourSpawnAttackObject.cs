/*
 * Spawns attack objects through AttackObjectManager. With a per-target spawn count, it spawns one
 * object at each of the first live targets; otherwise it spawns once, aimed at the first live
 * target or at none. A failed spawn or a missing target cancels the actor's current action.
 * SpawnAttackObject derives a base position and direction, then places one object, or one per
 * range offset, rotated into that direction.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Random = UnityEngine.Random;

namespace FenbeTia
{
    public class ActionBehaviourSpawnAttackObject : ActionBehaviour
    {
        protected override IEnumerator ProcessExecuteInternal(BehaviourDescription behaviourDesc, SkillSystem.Argument arg, IList<System.Tuple<IEnumerator, ActionBehaviour>> executingBehaviours = null)
        {
            var desc = (BehaviourDescSpawnAttackObject) behaviourDesc;
            var attackObjectDesc = desc.AttackObjectDesc;

            var actor = arg.Actor;
            // The model's vertical offset is added to the configured height.
            var offset = new Vector3(desc.AttackObjectDesc.Offset.x, desc.AttackObjectDesc.Offset.y + actor.ModelOffsetY, desc.AttackObjectDesc.Offset.z);
            // An end position is passed only for position-based movement; otherwise it is zero.
            var argEndPos = attackObjectDesc.BaseMoveType == BaseMoveType.Position ? arg.Position : Vector3.zero;
            
            // Map-only collisions keep the end position on the ground.
            if (desc.AttackObjectDesc.CollisionTargetType == CollisionTargetType.MapOnly)
                argEndPos.y = 0f; 
            
            if (desc.spawnCountToEachTarget > 0)
            {
                if (arg.Targets == null)
                {
                    actor.CancelCurrentAction();
                    yield break;
                }
                
                // Only non-null, live targets count. The query is lazy and is enumerated again by
                // Count and by the loop.
                var targets = arg.Targets.Where(x => x != null && x.IsDeadOrDespawned == false);
                if (targets == null || targets.Count() <= 0)
                {
                    actor.CancelCurrentAction();
                    yield break;
                }

                var index = 0;
                foreach (var target in targets)
                {
                    // index counts the targets taken: with a count of 2 and three live targets,
                    // the first two get one object each and the third breaks the loop.
                    if (index++ >= desc.spawnCountToEachTarget)
                        break;

                    if (target == null)
                        continue;

                    SpawnAttackObject(desc, offset, argEndPos, arg, target);
                }

                yield break;
            }
            

            // Single-spawn mode still proceeds with a null target when none is alive.
            NUnitObject shootTargetOrNull = null;
            if (arg.Targets != null)
            {
                foreach (var target in arg.Targets)
                {
                    if (target == null) continue;
                    if (target.IsDeadOrDespawned) continue;

                    shootTargetOrNull = target;
                    break;
                }
            }

            var res = SpawnAttackObject(desc, offset, argEndPos, arg, shootTargetOrNull);

            if (!res)
            {
                actor.CancelCurrentAction();
                yield break;
            }
        }
        
        
        
        private bool SpawnAttackObject(BehaviourDescSpawnAttackObject behaviourDesc, Vector3 argOffset, Vector3 argEndPos, SkillSystem.Argument skillArg, NUnitObject argShootTarget)
        {
            // Each early false means nothing was spawned, and the caller then cancels the action.
            if (skillArg == null) return false;

            var attacker = skillArg.Actor;
            if (attacker == null)
                return false;
            
            var basePosNullable = behaviourDesc.GetBasePosition(skillArg, argShootTarget);
            if (!basePosNullable.HasValue) return false;
            var baseDirNullable = behaviourDesc.GetBaseDirection(skillArg, basePosNullable.Value, argShootTarget);
            if (!baseDirNullable.HasValue) return false;
            
            // The base direction is normalized and then turned by the description's Euler
            // rotation.
            var dir = Quaternion.Euler(behaviourDesc.AttackObjectDesc.Rotation) * baseDirNullable.Value.normalized;

            // Range-count sync spawns one object per OffsetsOfSkillEffect entry and ignores both
            // argOffset and the repeat offset.
            if (behaviourDesc.IsSyncWithRangeCount)
            {
                // OffsetsOfSkillEffect must hold at least RangeCountOfSkillEffect entries.
                for (int i = 0, count = behaviourDesc.RangeCountOfSkillEffect; i < count; ++i)
                {
                    var rangeOffset = new Vector3(
                        behaviourDesc.OffsetsOfSkillEffect[i].x, 
                        behaviourDesc.OffsetsOfSkillEffect[i].y + attacker.ModelOffsetY,
                        behaviourDesc.OffsetsOfSkillEffect[i].z);
                    // FromToRotation maps local forward onto dir: with dir (1,0,0), an offset of
                    // (0,0,2) lands at (2,0,0) from the base.
                    var pos = basePosNullable.Value + (Quaternion.FromToRotation(Vector3.forward, dir) * rangeOffset);
                    
                    AttackObjectManager.SpawnAttackObject(behaviourDesc, pos, argEndPos, dir, skillArg, argShootTarget);
                }
            }
            else
            {
                // Repeats step along RepeatedSpawnOffset: index 2 with (0,0,0.5) adds (0,0,1) to
                // the offset.
                var offset = argOffset + skillArg.RepeatedIndex * behaviourDesc.AttackObjectDesc.RepeatedSpawnOffset;
                var pos = basePosNullable.Value + (Quaternion.FromToRotation(Vector3.forward, dir) * offset);

                AttackObjectManager.SpawnAttackObject(behaviourDesc, pos, argEndPos, dir, skillArg, argShootTarget);
            }



            return true;
        }      

    }
}
