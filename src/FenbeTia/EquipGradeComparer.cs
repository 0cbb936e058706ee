/*
 * Equality comparer for EQUIP_GRADE that compares values directly and hashes to the enum's integer
 * value, with one shared Instance for dictionaries keyed by grade.
 */
namespace FenbeTia
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using ObvaTro;

	[Serializable]
	public class EquipGradeComparer : IEqualityComparer< EQUIP_GRADE >
	{
		public bool Equals( EQUIP_GRADE x, EQUIP_GRADE y )
		{
			return x == y;
		}

		public int GetHashCode( EQUIP_GRADE obj )
		{
			return (int)obj;
		}

		// custom comparer to fix dreaded C# enumerator boxing issue
		internal static readonly EquipGradeComparer Instance = new EquipGradeComparer();

	}
}
