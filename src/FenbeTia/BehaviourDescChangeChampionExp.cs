namespace FenbeTia
{
#if DUPLICATE_OF_FENBETIACOMMON // the FenbeTiaCommon.cs copy is built
    /// <summary>
    /// Normal is the only member and the zero value, so an unset field reads as Normal.
    /// </summary>
    public enum ChangeChampionExpType
    {
        Normal,     // 이벤트로 강제 획득
    }
#endif

    /// <summary>
    /// 챔피언의 Exp 변경
    /// </summary>
    public class BehaviourDescChangeChampionExp : BehaviourDescription
    {
        public ChangeChampionExpType ChangeChampionExpType;
        public int Exp;
    }
}
