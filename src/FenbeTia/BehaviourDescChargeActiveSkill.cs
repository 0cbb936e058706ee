namespace FenbeTia
{
    /// <summary>
    /// 액티브 스킬을 쿨타임을 강제로 충전 (시전가능 시간을 감소)
    /// </summary>
    public class BehaviourDescChargeActiveSkill : BehaviourDescription
    {
        public bool isPercent;//false -> 충전 절대 값, true  -> 충전 비율 값
        public float ChargeAmount;          //액티브 스킬 충전값
        public float ChargeLevelAdd;
        public float ChargeMaxAmount;
        /// <summary>
        /// Linear in level and capped only when ChargeMaxAmount &gt; 0. Example: 2 + 0.5 * (5 - 1)
        /// = 4 at level 5. isPercent decides how the result is read.
        /// </summary>
        public float GetChargeAmount(int argLevel)
        {
            var chargeValue = ChargeAmount + (ChargeLevelAdd * (argLevel - 1));
            if (ChargeMaxAmount > 0)
            {
                chargeValue = UnityEngine.Mathf.Min(ChargeMaxAmount, chargeValue);
            }
            return chargeValue;
        }
    }
}
