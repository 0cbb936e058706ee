namespace FenbeTia
{
    /// <summary>
    /// [대미지] The damage is the attacker's status times StatusFactors (attack power already holds
    /// the unit's damage options), raised for spell cards and critical hits, lowered by the
    /// target's Armor or MagicResistance. The caller applies PowerRate and the target's bonus.
    /// </summary>
    public class BehaviourDescDamage : BehaviourDescription
    {
        public DamageType DamageType;
        public StatusData[] StatusFactors;

        public bool UseCriticalChance;                      // skills roll a critical hit only with this
        public bool CheckForceCriticalCrowdControlState;    // critical when the target has a force-critical cc
        public float DrainHpPercentage;                     // part of the damage the attacker heals
        public float DrainHpDelaySeconds;

        public static BehaviourDescDamage CreateDamage(DamageType damageType, StatusType statusType, float value, bool isRate)
        {
            return new BehaviourDescDamage()
            {
                DamageType = damageType,
                StatusFactors = new StatusData[] { StatusData.Create(statusType, value, isRate) }
            };
        }

        /// <summary>
        /// Example: PhysicalDamage 100 at factor 1.5, critical (x2), Armor 50: 150 * 2 * 100 / 150 = 200.
        /// </summary>
        public float CalculateDamage(NUnitObject actor, SkillActionType actionType, NUnitObject target, bool isCritical, float? statusDataOnBuffActionTime, int buffActionMultiplier)
        {
            // A buff's tick (dot) uses the status computed when the buff was added, times its stacks.
            float damage = statusDataOnBuffActionTime.HasValue
                ? statusDataOnBuffActionTime.Value * buffActionMultiplier
                : actor.CalculateStatusDataWithStatusFactors(0f, StatusFactors);

            if (actor.IncreaseSpellAbility > 0f && actionType == SkillActionType.SpellCard)
            {
                damage *= 1f + actor.IncreaseSpellAbility;
            }

            if (isCritical)
            {
                damage *= StatusRule.Data.CriticalDamageIncreasingRate;
            }

            // Defence 100 halves the damage; StatusSystem keeps it at -99 or more.
            if (DamageType == DamageType.Physical)
            {
                damage *= 100f / (100f + target.GetStatusValue(StatusType.Armor));
            }
            else if (DamageType == DamageType.Magical)
            {
                damage *= 100f / (100f + target.GetStatusValue(StatusType.MagicResistance));
            }
            return damage;
        }
    }
}
