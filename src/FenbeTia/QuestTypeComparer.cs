/*
 * Compares quest types by value and hashes them by their integer value, for use with dictionaries
 * keyed by quest type.
 */
using System.Collections;
using System.Collections.Generic;
using System;

namespace FenbeTia
{
	[Serializable]
	public class QuestTypeComparer : IEqualityComparer<QUEST_TYPE>
	{
		internal static readonly QuestTypeComparer Instance = new QuestTypeComparer ();
		public bool Equals (QUEST_TYPE x, QUEST_TYPE y)
		{
			return x == y;
		}

		public int GetHashCode (QUEST_TYPE obj)
		{
			return (int)obj;
		}
	}
}
