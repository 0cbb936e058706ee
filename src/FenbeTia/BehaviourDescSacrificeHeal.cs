using Newtonsoft.Json;

namespace FenbeTia
{
    /// <summary>
    /// [동물들의 공격] 희생하여 힐
    /// </summary>
    public class BehaviourDescSacrificeHeal : BehaviourDescription
    {
        // 희생할 아군의 Hp 비율 (0.3 -> 30%)
        public float SacrificeHpPercentage;
        // 힐량 = 희생한 아군의 MaxHP * 동물들의 AttackStat * ConversionRate
        public float HealHpPercentage;
        /// <summary>
        /// Handled by ActionBehaviourSacrificeHeal, which GetActionBehaviour returns for this type.
        /// </summary>
        public float ConversionRate;

        /// <summary>
        /// 대상이 되는 Hp의 최소 비율 (치명적 HP)
        /// </summary>
        public float MinimumHpRatio;

        // 희생시 적용 될 Debuff
        public StatusData[] StatusFactors;
    }
}
