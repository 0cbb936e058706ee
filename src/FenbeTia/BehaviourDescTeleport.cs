using UnityEngine;

namespace FenbeTia
{
    /// <summary>
    /// [순간이동] Moves the targets from one base position to another, each keeping its offset.
    /// </summary>
    public class BehaviourDescTeleport : BehaviourDescription
    {
        public float TeleportDelaySeconds;
        public BasePositionType FromPositionType;
        public BasePositionType ToPositionType;

        public Vector3 GetTeleportPositionFrom(SkillSystem.Argument arg)
        {
            return GetPosition(FromPositionType, arg);
        }

        public Vector3 GetTeleportPositionTo(SkillSystem.Argument arg)
        {
            return GetPosition(ToPositionType, arg);
        }
    }
}
