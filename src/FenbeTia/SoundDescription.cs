namespace FenbeTia
{
    /// <summary>
    /// One entry of BehaviourDescSound.SoundDescriptions, each with its own delay and cancel rule.
    /// </summary>
    public class SoundDescription
    {
        public string Name;
        public float DelaySeconds;
        public bool IsCancelable;       // 끊길 수 있는가? (예. 스킬 사용 중 Cancel) (이게 false이면, Cancel되도 계속 유지됨)
    }
}
