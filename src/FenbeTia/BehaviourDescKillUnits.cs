using Newtonsoft.Json;

namespace FenbeTia
{
    /// <summary>
    /// Unit 제거하기 (죽이기) 
    /// </summary>
    public class BehaviourDescKillUnits : BehaviourDescription
    {
        /// <summary>
        /// Handled by ActionBehaviourKillUnits, which GetActionBehaviour returns for this type.
        /// </summary>
        public bool IsDropExp;
        public bool IsDeathMotionSkip;
    }
}
