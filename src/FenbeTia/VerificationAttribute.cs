using System;
using UnityEngine;

namespace FenbeTia
{
	/// <summary>
	/// 테이블 데이터 검증을 위한 속성
	/// </summary>
	public sealed class VerificationAttribute : Attribute
	{
		/// <summary>
		/// Marker only: it carries no data, so only its presence matters.
		/// </summary>
		public VerificationAttribute()
		{
		}
	}
}
