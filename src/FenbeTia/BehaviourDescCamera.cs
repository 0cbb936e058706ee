namespace FenbeTia
{
    /// <summary>
    /// [Camera 제어하기 : 흔들기(Shake)/타겟팅(Targeting)/줌(Zoom) 을 조합]
    /// </summary>
    public class BehaviourDescCamera : BehaviourDescription
    {
        /// <summary>
        /// Consumed by ActionBehaviourCamera, chosen for this type in GetActionBehaviour.
        /// </summary>
        public CameraMotionDescription CameraMotionDescription;
    }
}
