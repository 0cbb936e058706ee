/*
 * Resolves which side and unit type a target description applies to for a given actor. A confused
 * actor turns Ally into Enemy and any other Side into Ally, and a taunted actor with a current
 * target uses that target's unit type.
 */
namespace FenbeTia
{
    public static class NTargetDescriptionExtensions
    {
        public static TargetSideTypeFlag GetTargetSideTypeFlag(this TargetDescription targetDesc, NUnitObject actor)
        {
            if (actor.IsConfusedCrowdControl)
                return targetDesc.Side == TargetSideTypeFlag.Ally ? TargetSideTypeFlag.Enemy : TargetSideTypeFlag.Ally;

            return targetDesc.Side;
        }

        public static UnitObjectTypeFlag GetTargetObjectTypeFlag(this TargetDescription targetDesc, NUnitObject actor)
        {
            if (actor.IsTaunted && actor.CurrentTarget != null) return (UnitObjectTypeFlag) actor.CurrentTarget.UnitObjectType;

            return targetDesc.ObjectType;
        }

    }
}
