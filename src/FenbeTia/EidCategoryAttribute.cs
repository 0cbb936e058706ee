/*
 * Attribute holding an Eid category as a plain int, taking either an EidHelper.Category value or a
 * raw number.
 */
using System;
using UnityEngine;

namespace FenbeTia
{
	/// <summary>
	/// hid category를 지정
	/// </summary>
	public sealed class EidCategoryAttribute : Attribute
	{
		public int Category;

		public EidCategoryAttribute(EidHelper.Category category)
		{
			Category = (int)category;
		}

		public EidCategoryAttribute(int category)
		{
			Category = category;
		}
	}
}
