using Newtonsoft.Json;

namespace FenbeTia
{
#if DUPLICATE_OF_FENBETIACOMMON // the FenbeTiaCommon.cs copy is built
    public enum RecoverType
    {
        Heal,                       // 「힐」                         Heal + 틱 (CoolTimeSeconds) 에 특정 확율 회복 (BehaviourDescRecover)
        RemoveHarmfulAndBenificial, // 「버프, 디버프, CC기 제거」      Point의 경우는 Start 시점에. AttackObject는 AttackDesc.BehaviourDescsOnCollision 에 넣기.
    }
#endif

    public class BehaviourDescRecover : BehaviourDescription
    {
        /// <summary>
        /// Only Heal and RemoveHarmfulAndBenificial map to a behaviour. Any other value makes
        /// GetActionBehaviour throw.
        /// </summary>
        public RecoverType RecoverType;
        // RecoverType == Heal
        public HealType HealType;
        public float HealBaseValue;
        public float HealLevelAdd;
        
        public float HealMaxValue;

        public StatusData[] StatusFactors;
        
        /// <summary>
        /// Same rule as the buff duration: base + add * (level - 1), capped only when HealMaxValue
        /// &gt; 0. Example: 100 + 20 * (4 - 1) = 160, and 150 with a cap of 150.
        /// </summary>
        public float GetBaseValue(int argLevel)
        {
            var healValue = HealBaseValue + (HealLevelAdd * (argLevel - 1));
            if (HealMaxValue > 0)
            {
                healValue = UnityEngine.Mathf.Min(HealMaxValue, healValue);
            }
            return healValue;
        }
    }
}
