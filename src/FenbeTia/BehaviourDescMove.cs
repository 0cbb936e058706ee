using UnityEngine;

namespace FenbeTia
{
    /// <summary>
    /// [이동] Moves the actor Distance along arg.Direction from the base position, over
    /// DurationSeconds, or back to where it stood with IsUndoPosition.
    /// </summary>
    public class BehaviourDescMove : BehaviourDescription
    {
        public BasePositionType BasePositionType;
        public float Distance;
        public float DurationSeconds;
        public float MoveDelaySeconds;
        public bool IsUndoPosition;

        public Vector3 GetPosition(SkillSystem.Argument arg)
        {
            return GetPosition(BasePositionType, arg) + arg.Direction.normalized * Distance;
        }
    }
}
