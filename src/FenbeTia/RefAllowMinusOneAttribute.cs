/*
 * Attribute recording a referenced Type and whether the reference is required; Required defaults
 * to false.
 */
using System;
using UnityEngine;

namespace FenbeTia
{
	/// <summary>
	/// hid category를 제한한다.
	/// </summary>
	public sealed class RefAllowMinusOneAttribute : Attribute
	{
		public Type Type;
		
		public bool Required;

		public RefAllowMinusOneAttribute(Type type, bool required = false)
		{
			Type = type;
			Required = required;
		}
	}
}
