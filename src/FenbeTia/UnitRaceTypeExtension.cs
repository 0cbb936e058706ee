/*
 * Flag tests for unit race, function and counter types. Each Is method checks one named flag
 * through IsBelongTo, which reports a match when the two values share any set bit. A flag with no
 * bits set therefore never matches, and a multi-bit flag matches when any of its bits overlaps,
 * not only when all do. Race values are cast to int so they can be tested against the race flag
 * enum. For function types, IsDefenceType accepts either DefencePrefer or DefenceOnly, so a
 * DefenceOnly unit passes both IsDefenceType and IsDefenceOnlyType.
 */
namespace FenbeTia
{
    public static class UnitRaceTypeExtension
    {
        public static bool IsNone(this UnitRaceType v)
        {
            return v.IsBelongTo(UnitRaceTypeFlag.None);
        }

        public static bool IsSkeleton(this UnitRaceType v)
        {
            return v.IsBelongTo(UnitRaceTypeFlag.Skeleton);
        }

        public static bool IsUndead(this UnitRaceType v)
        {
            return v.IsBelongTo(UnitRaceTypeFlag.Undead);
        }

        public static bool IsElemental(this UnitRaceType v)
        {
            return v.IsBelongTo(UnitRaceTypeFlag.Elemental);
        }

        public static bool IsBeast(this UnitRaceType v)
        {
            return v.IsBelongTo(UnitRaceTypeFlag.Beast);
        }

        public static bool IsDemon(this UnitRaceType v)
        {
            return v.IsBelongTo(UnitRaceTypeFlag.Demon);
        }

        public static bool IsHuman(this UnitRaceType v)
        {
            return v.IsBelongTo(UnitRaceTypeFlag.Human);
        }

        public static bool IsTotem(this UnitRaceType v)
        {
            return v.IsBelongTo(UnitRaceTypeFlag.Totem);
        }

        /// <summary>
        /// For example, with v holding Human and Beast bits, IsBelongTo(Human) is true because the
        /// AND leaves the Human bit set.
        /// </summary>
        public static bool IsBelongTo(this UnitRaceType v, UnitRaceTypeFlag typeFlag)
        {
            return (((int)v & (int)typeFlag) != 0);
        }
    }
   
    /// <summary>
    /// Usually applied to the combined value from Unit.FunctionTypeFlag, which ORs every listed
    /// function type, so a unit can match several of these tests at once.
    /// </summary>
    public static class UnitFunctionTypeExtension
    {
        public static bool IsAssaultType(this UnitFunctionTypeFlag v)
        {
            return v.IsBelongTo(UnitFunctionTypeFlag.Assault);
        }
        
        public static bool IsChargeType(this UnitFunctionTypeFlag v)
        {
            return v.IsBelongTo(UnitFunctionTypeFlag.Charge);
        }

		public static bool IsAggressiveType(this UnitFunctionTypeFlag v)
        {
            return v.IsBelongTo(UnitFunctionTypeFlag.Aggressive);
        }

        public static bool IsSupportType(this UnitFunctionTypeFlag v)
        {
            return v.IsBelongTo(UnitFunctionTypeFlag.Support);
        }

        public static bool IsSiegeType(this UnitFunctionTypeFlag v)
        {
            return v.IsBelongTo(UnitFunctionTypeFlag.Siege);
        }

        public static bool IsSnowballType(this UnitFunctionTypeFlag v)
        {
            return v.IsBelongTo(UnitFunctionTypeFlag.Snowball);
        }

        public static bool IsDefenceType(this UnitFunctionTypeFlag v)
        {
            // True if either defence bit is set, so DefenceOnly units also count here.
            return v.IsBelongTo(UnitFunctionTypeFlag.DefencePrefer) || v.IsBelongTo(UnitFunctionTypeFlag.DefenceOnly);
        }

        public static bool IsDefenceOnlyType(this UnitFunctionTypeFlag v)
        {
            return v.IsBelongTo(UnitFunctionTypeFlag.DefenceOnly);
        }

        public static bool IsOpeningType(this UnitFunctionTypeFlag v)
        {
            return v.IsBelongTo(UnitFunctionTypeFlag.Opening);
        }

        public static bool IsBelongTo(this UnitFunctionTypeFlag v, UnitFunctionTypeFlag typeFlag)
        {
            // Compares the masked enum with zero, so any overlapping bit counts as belonging.
            return ((v & typeFlag) != 0);
        }
    }

    /// <summary>
    /// Counter-type tests in the same pattern. A unit's CounterTypes array is not combined here, so
    /// each array entry is tested on its own.
    /// </summary>
    public static class UnitCounterTypeExtension
    {
        public static bool IsTokenUnit(this UnitCounterTypeFlag v)
        {
            return v.IsBelongTo(UnitCounterTypeFlag.Token);
        }
        public static bool IsSmallUnit(this UnitCounterTypeFlag v)
        {
            return v.IsBelongTo(UnitCounterTypeFlag.Small);
        }
        public static bool IsMediumUnit(this UnitCounterTypeFlag v)
        {
            return v.IsBelongTo(UnitCounterTypeFlag.Medium);
        }
        public static bool IsLargeUnit(this UnitCounterTypeFlag v)
        {
            return v.IsBelongTo(UnitCounterTypeFlag.Large);
        }
        public static bool IsAreaDamageUnit(this UnitCounterTypeFlag v)
        {
            return v.IsBelongTo(UnitCounterTypeFlag.AreaDamage);
        }
        public static bool IsSlowAttackUnit(this UnitCounterTypeFlag v)
        {
            return v.IsBelongTo(UnitCounterTypeFlag.SlowAttack);
        }
        public static bool IsSiegeUnit(this UnitCounterTypeFlag v)
        {
            return v.IsBelongTo(UnitCounterTypeFlag.Siege);
        }
        public static bool IsCcAttackUnit(this UnitCounterTypeFlag v)
        {
            return v.IsBelongTo(UnitCounterTypeFlag.CcAttack);
        }

        public static bool IsBelongTo(this UnitCounterTypeFlag v, UnitCounterTypeFlag typeFlag)
        {
            // Same any-bit rule as the other IsBelongTo overloads.
            return ((v & typeFlag) != 0);
        }
    }
}
