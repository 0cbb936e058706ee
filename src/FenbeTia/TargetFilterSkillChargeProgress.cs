/*
 * Keeps targets whose ActiveSkillChargeProgress lies between MinPercent and MaxPercent inclusive.
 */
namespace FenbeTia
{
    public class TargetFilterSkillChargeProgress : TargetFilter
    {
        public float? MinPercent;
        public float? MaxPercent;

        public TargetFilterSkillChargeProgress()
            : base()
        {
        }

        protected override bool Predicate(NUnitObject actor, NUnitObject target)
        {
            // Defaults are stored back on first call: MinPercent becomes 0, and a missing or
            // non-positive MaxPercent becomes 1.
            if (!MinPercent.HasValue)
                MinPercent = 0f;
            if (!MaxPercent.HasValue || MaxPercent.Value <= 0f)
                MaxPercent = 1f;

            float ratio = target.ActiveSkillChargeProgress;
            return ratio >= MinPercent.Value && ratio <= MaxPercent.Value;
        }
    }
}
