using Newtonsoft.Json;

namespace FenbeTia
{
    /// <summary>
    /// 사운드 출력하기 (재생하기)
    /// </summary>
    public class BehaviourDescSound : BehaviourDescription
    {
        /// <summary>
        /// Played by ActionBehaviourSound, which GetActionBehaviour returns for this type.
        /// </summary>
        public SoundDescription[] SoundDescriptions;
    }
}
