/*
 * Plain data for one skill execution: action and trigger types, skill and caster IDs, targets,
 * positions and the cooldown end tick.
 */
using UnityEngine;

namespace FenbeTia
{
    public class SkillExecutionInfo
    {
        public SkillActionType ActionType;
        public TriggerEventType TriggerEventType;
        public int SkillId;
        public int[] TargetIds;
        public Vector3 ActorPosition;
        public Vector3 PredictedActorPosition;
        public Vector3 Position;
        public int CoolTimeEndTick;
        public int CasterObjectID;
    }
}
