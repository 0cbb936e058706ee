/*
 * Requests unit spawns around a base position taken from the actor, the first target or the
 * argument position, with one request per configured offset. Spawns are not made here; they are
 * sent through NPlayMessageReceiver with a game-control tick and the actor's team, level and id.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FenbeTia;

using UnityEngine;
using ObvaTro;

namespace FenbeTia
{
    public class ActionBehaviourSpawnUnits : ActionBehaviour
    {
        protected override IEnumerator ProcessExecuteInternal(BehaviourDescription behaviourDesc, SkillSystem.Argument arg, IList<System.Tuple<IEnumerator, ActionBehaviour>> executingBehaviours = null)
        {
            var spawnDesc = (BehaviourDescSpawnUnits) behaviourDesc;
            var actor = arg.Actor;
            var frontTarget = arg.Targets?.FirstOrDefault();

            Vector3 basePosition;
            switch (spawnDesc.BasePositionType)
            {
                case BasePositionType.Actor:
                    basePosition = actor.Position;
                    // Only the actor base sets the direction; the other bases keep the argument's
                    // direction for rotating the offsets.
                    arg.Direction = actor.TeamForward;
                    break;
                case BasePositionType.Target:
                    if (frontTarget == null)
                    {
                        DebugEmpty.LogError($"Invalid {nameof(BehaviourDescSpawnUnits)} - no target exists");
                        yield break;
                    }
                    basePosition = frontTarget.Position;
                    break;
                case BasePositionType.Position:
                    basePosition = arg.Position;
                    break;
                default:
                    // An unknown base type throws.
                    throw new System.ArgumentOutOfRangeException();
            }

            if (spawnDesc.UseObjectTableIdOfArgumentTarget)
            {
                if (frontTarget == null)
                {
                    DebugEmpty.LogError($"Invalid {nameof(BehaviourDescSpawnUnits)}({nameof(spawnDesc.UseObjectTableIdOfArgumentTarget)}) - no target exists");
                    yield break;
                }

                // These writes change the description object itself, so it keeps the copied id and
                // a count of 1 afterwards.
                spawnDesc.UnitId = frontTarget.TableId;
                spawnDesc.UnitCount = 1;
            }
            
            for (int i = 0; i < spawnDesc.UnitCount; ++i)
            {
                // Offsets must hold at least UnitCount entries. Degrees and DelaySecs may be
                // shorter or null, and missing entries fall back to 0.
                var pos = basePosition + (Quaternion.FromToRotation(Vector3.forward, arg.Direction) * spawnDesc.Offsets[i]);
                var degree = spawnDesc.Degrees != null && spawnDesc.Degrees.Length > i ? spawnDesc.Degrees[i] : 0;
                var delaySec = spawnDesc.DelaySecs != null && spawnDesc.DelaySecs.Length > i ? spawnDesc.DelaySecs[i] : 0f;

                pos.y = 0; // 항상 땅에 소환

                // Two ticks are added per index, so three units with no delay land on ticks t, t+2
                // and t+4.
                var gameControlTick = NGameController.GetExecutionGameControlTick(delaySec) + (i * 2);

                NPlayMessageReceiver.ReqSpawnUnitObject(actor.TeamSide, spawnDesc.UnitId, actor.UnitLevel, pos, gameControlTick, actor.Id, degree);
            }
        }
    }
}
