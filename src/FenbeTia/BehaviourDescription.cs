using System.Linq;
using UnityEngine;

namespace FenbeTia
{
    /// <summary>
    /// One element of ActionDescription.BehaviourDescriptions. GetActionBehaviour picks the
    /// behaviour that runs it from the subclass.
    /// </summary>
    public class BehaviourDescription
    {
        public float DelaySeconds;                          // scaled by arg.AttackSpeedMultiplier
        public int RepeatCount;                             // 0 or less runs once
        public float RepeatIntervalSeconds;

        public EffectDescription[] EffectDescriptions;

        public TargetDescription TargetDescription;         // null keeps the argument's targets
        public TargetSideTypeFlag TargetSideFilter;
        public UnitObjectTypeFlag TargetUnitObjectTypeFilter;

        /// <summary>
        /// The actor, the first target (the actor when there is none) or arg.Position.
        /// </summary>
        protected static Vector3 GetPosition(BasePositionType type, SkillSystem.Argument arg)
        {
            var target = arg.Targets != null ? arg.Targets.FirstOrDefault() : null;
            switch (type)
            {
                case BasePositionType.Target:
                    return target != null ? target.Position : arg.Actor.Position;
                case BasePositionType.Position:
                    return arg.Position;
                default:
                    return arg.Actor.Position;
            }
        }
    }
}
