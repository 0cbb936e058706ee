/*
 * Checks flag membership: true when the type's int value and the mask share any set bit, e.g.
 * 0b0110 against 0b0100 gives true.
 */
namespace FenbeTia
{
    public static class UnitObjectTypeExtension
    {
        public static bool IsBelongTo(this UnitObjectType v, UnitObjectTypeFlag typeFlag)
        {
            return ((int)v & (int)typeFlag) != 0;
        }
    }
}
