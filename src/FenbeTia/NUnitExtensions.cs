/*
 * Null-tolerant extension helpers on Unit. Deck type comes from the unit's object type, and class
 * depth counts predecessor links, giving -1 for null.
 */
namespace FenbeTia
{
	public static class NUnitExtensions
	{
        public static DECK_TYPE GetUnitDeckType(this Unit argUnit)
        {
            if (argUnit == null) return DECK_TYPE.NONE;
            return argUnit.UnitObjectType.GetUnitDeckType();
        }

		public static int		GetClassTreeDepth(this Unit argUnit)
		{
			if (argUnit == null) return -1;

			// A unit with no predecessor is a root at depth 0, and each predecessor link adds one.
			if (0 < argUnit.preUnitID)
				return Unit.RecursiveClassTreeDepth(argUnit.preUnitID, 1);

			return 0;
		}
    }
}
