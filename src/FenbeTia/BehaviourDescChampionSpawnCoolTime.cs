namespace FenbeTia
{
    /// <summary>
    /// 챔피언 Unit 추종: 일정량 소환 시 쿨다운 초기화
    /// </summary>
    public class BehaviourDescChampionSpawnCoolTime : BehaviourDescription
    {
        /// <summary>
        /// n 마나로 나누었을 때, n 0이상인지만 체크
        /// </summary>
        public float ByChampionManaUnitAmount;

        /// <summary>
        /// n 마나로 나누었을 때, n이 초과하면 스킬을 사용할 때마다 덧셈을 적용함(-10이면 스킬 사용 "시점부터" 쿨다운을 -10초함)
        /// </summary>
        public float ByChampionSpawnCoolTimeDecreaseSeconds;
    }
}
