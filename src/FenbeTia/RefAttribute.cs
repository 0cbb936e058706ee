/*
 * Attribute storing a referenced Type and a Required flag, which is false unless passed.
 */
using System;
using UnityEngine;

namespace FenbeTia
{
	/// <summary>
	/// hid category를 제한한다.
	/// </summary>
	public sealed class RefAttribute : Attribute
	{
		public Type Type;
		
		public bool Required;

		public RefAttribute(Type type, bool required = false)
		{
			Type = type;
			Required = required;
		}
	}
}
