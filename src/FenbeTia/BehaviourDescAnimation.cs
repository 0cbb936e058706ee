namespace FenbeTia
{
    /// <summary>
    /// [애니메이션] 스킬 사용자의 애니메이션 재생
    /// </summary>
    public class BehaviourDescAnimation : BehaviourDescription
    {
        public AnimationDescription AnimationDescription;
    }
}
