/*
 * Equality comparer for ShaderTypeFlag values: equality uses ==, and the hash is the value cast to
 * int. Instance is a shared ready-made comparer.
 */
using System.Collections.Generic;

namespace FenbeTia
{
    [System.Serializable()]
    public class ShaderTypeFlagComparer : IEqualityComparer<ShaderTypeFlag>
    {
        public ShaderTypeFlagComparer() { }
        public bool Equals(ShaderTypeFlag x, ShaderTypeFlag y)
        {
            return x == y;
        }

        public int GetHashCode(ShaderTypeFlag obj)
        {
            return (int)obj;
        }
        internal static readonly ShaderTypeFlagComparer Instance = new ShaderTypeFlagComparer();
    }
}
