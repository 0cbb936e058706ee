using Newtonsoft.Json;
using UnityEngine;

namespace FenbeTia
{
    /// <summary>
    /// [Actor방향변경] 스킬 사용자의 방향을 강제로 덮어씌움.
    /// </summary>
    public class BehaviourDescChangeActorDirection : BehaviourDescription
    {
        /// <summary>
        /// Consumed by ActionBehaviourChangeActorDirection, chosen for this type in
        /// GetActionBehaviour.
        /// </summary>
        public Vector3 Direction;
    }
}
