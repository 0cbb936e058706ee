/*
 * Describes removing units. GainedManaPercent is 1 both in code and for serializers.
 */
using System.ComponentModel;

namespace FenbeTia
{
    /// <summary>
    /// [Unit 제거하기]
    /// </summary>
    public class BehaviourDescDespawnUnits : BehaviourDescription
    {
        [DefaultValue(1f)]
        public float GainedManaPercent = 1f;
    }
}
