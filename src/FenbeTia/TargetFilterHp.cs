/*
 * Keeps targets whose current HP is inside an absolute range and whose HP-to-max-HP ratio is
 * inside a fractional range; Predicate is the single test the base TargetFilter applies.
 */
namespace FenbeTia
{
    public class TargetFilterHp : TargetFilter
    {
        public float? MinHp;     // nullable: 최소 HP
        public float? MaxHp;     // nullable: 최대 HP
        public float? MinHpPercent;   // nullable: 최소 HP 비율 (0~1)
        public float? MaxHpPercent;   // nullable: 최대 HP 비율 (0~1)

        public TargetFilterHp()
            : base()
        {
        }

        protected override bool Predicate(NUnitObject actor, NUnitObject target)
        {
            // Unset bounds are written back into the fields on first call, so MinHp, MinHpPercent
            // and MaxHpPercent stay set afterwards.
            if (!MinHp.HasValue)
                MinHp = 0f;

            float maxHpValue = target.GetStatusValue(StatusType.MaxHp);
            // A missing or non-positive MaxHp leaves the top open by using the target's max HP,
            // e.g. MaxHp 0 with max HP 500 gives 500.
            float maxHpBound = (!MaxHp.HasValue || MaxHp.Value <= 0f) ? maxHpValue : MaxHp.Value;

            if (!MinHpPercent.HasValue)
                MinHpPercent = 0f;
            if (!MaxHpPercent.HasValue || MaxHpPercent.Value <= 0f)
                MaxHpPercent = 1f;

            float hp = target.Hp;
            // Example: 120 HP of 400 max gives 0.3, which passes MinHpPercent 0.25 and
            // MaxHpPercent 0.5.
            float ratio = hp / maxHpValue;

            return hp >= MinHp.Value && hp <= maxHpBound && ratio >= MinHpPercent.Value && ratio <= MaxHpPercent.Value;
        }
    }
}
