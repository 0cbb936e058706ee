/*
 * Attribute that tags a field with the name of a partial table, stored as given.
 */
using UnityEngine;
using System;

namespace FenbeTia
{
	public class PartialTableFieldAttribute : Attribute
	{
		public string PartialTableName;

		public PartialTableFieldAttribute(string partialTableName)
		{
			this.PartialTableName = partialTableName;
		}
	}
}
