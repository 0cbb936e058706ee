/*
 * Equality comparer for STAT_OPTION that compares values directly and hashes by the integer value;
 * Instance is shared by dictionaries such as NUnitOptionStat's.
 */
using System.Collections.Generic;

namespace FenbeTia
{
	[System.Serializable]
	public class StatOptionComparer : IEqualityComparer<STAT_OPTION>
	{
		static internal readonly StatOptionComparer Instance = new StatOptionComparer();

		public bool Equals(STAT_OPTION x, STAT_OPTION y)
		{
			return x == y;
		}

		public int GetHashCode(STAT_OPTION obj)
		{
			return (int)obj;
		}
	}
}
