using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace FenbeTia
{
	[Serializable]
	public class CrowdControlTypeComparer : IEqualityComparer<CrowdControlType>
	{
		/// <summary>
		/// Hashes by the enum's integer value.
		/// </summary>
		internal static readonly CrowdControlTypeComparer Instance = new CrowdControlTypeComparer();

		public bool Equals(CrowdControlType x, CrowdControlType y)
		{
			return x == y;
		}

		public int GetHashCode(CrowdControlType obj)
		{
			return (int)obj;
		}
	}

	public class CrowdControlState : TableBaseType<CrowdControlType, CrowdControlState>
	{
		/// <summary>
		/// A static member of this type, so reading it first runs the static constructor that loads
		/// the table.
		/// </summary>
		public new static IDictionary<CrowdControlType, CrowdControlState> Table => s_table;

		public enum Targeting
		{
			Allow, //타게팅, 광역공격 모두 가능
			Confused, //혼동, 타게팅만 불가능
			Aiming, //타겜팅 강제력, 다른 타겟 무시하고 해당 타겟으로만 타겟팅
			Taunted, //도발, 타게팅은 해당 유닛만 가능
			Hidden, //은폐, 타게팅 불가능, 다른 유닛 공격시 어그로 획득으로 사라짐
			Disallow, //타게팅, 광역공격 모두 불가능
		}

		public enum Animation
		{
			Allow, //모든 애니메이션 사용
			Walk, //MoveSpeedStatus == 0 일시, WALK 애니메이션만 사용가능
			Sleep, //SLEEP 애니메이션만 사용가능
			Stun, //STUN 애니메이션만 사용가능
			Airborne, //AIRBORNE 애니메이션만 사용가능
			KnockBackAirborne, // KnockBackAirborne
			Pause, //모든 애니메이션 일시정지
			None = Allow,
		}

		public enum RemoveCategory
		{
			None, // 없음
			Advantage, // 이로운 효과
			Disadvantage, // 해로운 효과
		}

		public Targeting TargetingType;
		public Targeting TargetableType;
		public Animation AnimationType;
		public RemoveCategory RemoveCategoryType;
		public ShaderTypeFlag ShaderType;
		/// <summary>
		/// Initialised to true, unlike the other flags, so a state that sets nothing leaves
		/// experience gain, movement, casting and default attacks allowed.
		/// </summary>
		public bool IsGainableExp=true;
		public bool IsForceMovable=true;
		public bool IsForceCritical;
		public bool IsSelfMovable = true;
		public bool IsSkillCastable = true;
		public bool IsDefaultAttackable = true;
		public bool IsInvincible;
		public bool IsImmortal;
		public bool IsUnStoppable;
		public bool IsConfused;
		public bool IsSiege;
		public bool IsImmune;

		static CrowdControlState()
		{
			LoadTable("tables/CrowdControlStateTable.json");
		}
	}

}
