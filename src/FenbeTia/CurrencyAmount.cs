using ObvaTro;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FenbeTia
{
	/// <summary> 재화 데이터 비교 클래스 </summary>
	[Serializable]
	public class CurrencyComparer : IEqualityComparer<CURRENCY>
	{
		/// <summary>
		/// Compares and hashes the enum as its int value, avoiding the boxing a default enum
		/// comparer can cause on Mono.
		/// </summary>
		internal static readonly CurrencyComparer Instance = new CurrencyComparer();

		public bool Equals(CURRENCY x, CURRENCY y)
		{
			return (x == y);
		}

		public int GetHashCode(CURRENCY obj)
		{
			return (int)obj;
		}
	}

	/// <summary>
	/// 게임 재화 확장
	/// </summary>
	public static class CurrencyExtensions
	{
		public static string GetName(this CURRENCY source)
		{
			switch( source )
			{
				case CURRENCY.GOLD:					return "골드";
				case CURRENCY.PLAYER_EXP:			return "경험치";
				case CURRENCY.MEDAL:			    return "메달";
				case CURRENCY.SKILL_POINT:			return "특성포인트";
				case CURRENCY.WATCH_AD:				return "광고보기";
				case CURRENCY.ITEM_CHEST:			return "장비 제작키트";
				case CURRENCY.AUTO_PLAY:			return "자동전투";
				case CURRENCY.SPEED_UP:				return "2배속";
				case CURRENCY.ITEM_UPGRADE_STONE:	return "장비 강화석";
				case CURRENCY.RAID_KEY:				return "보스 소환서";
				case CURRENCY.DUNGEON_KEY:			return "요일던전 입장권";
				case CURRENCY.UNIT_CARD:			return "유닛 카드";
				case CURRENCY.GEM:					return "보석";
			}
			return "알수없는 재화";
		}


		public static string GetStorageName(this CURRENCY source)
		{
			switch (source)
			{
				case CURRENCY.GOLD: 				return "골드 저장소";
				case CURRENCY.ITEM_UPGRADE_STONE:	return "장비 강화석 저장소";
			}
			return "저장소";
		}
	}



	/// <summary> 재화 수량정보 </summary>
	[Serializable]
	public struct CurrencyAmount
	{
		public static readonly CurrencyAmount empty = new CurrencyAmount(CURRENCY.NONE, 0);

		/// <summary>
		/// Unity serializes by field name, so renaming m_eType or m_lAmount drops values already
		/// stored in assets.
		/// </summary>
		[SerializeField]
		private CURRENCY m_eType;
		[SerializeField]
		private double m_lAmount;

		public CurrencyAmount(CURRENCY argType, double argAmount)
		{
			m_eType = argType;
			m_lAmount = argAmount;
		}

		/// <summary> 재화 종류 </summary>
		public CURRENCY type { get { return m_eType; } }
		/// <summary> 수량 </summary>
		public double amount { get { return m_lAmount; } }
		/// <summary> 빈 Amount인지 확인, 종류가 설정되지 않았던가, 수량 0인 상태로 불림. </summary>
		public bool isEmpty { get { return m_eType <= 0 || m_lAmount <= 0.0f; } }
	}

	[Serializable]
	public struct UpgradePrice
	{
		[SerializeField]
		private float m_base;
		[SerializeField]
		private float m_add;
		[SerializeField]
		private float m_add2;
		[SerializeField]
		private float	m_addInterval;
		[SerializeField]
		private float m_addMax;

		public double GetPrice(int argLevel)
		{
			double price = GetPrice(argLevel, m_base, m_add, m_add2, m_addInterval, m_addMax);
			return price;
		}

		/// <summary>
		/// Level 1 returns argBase. Each next level adds argAdd, raised by argAdd2 every
		/// argAddInterval levels; levels past advanceLevel add argAddMax each. E.g. base 100, add
		/// 10, add2 5, interval 10, max 30 gives level 10 = 190, level 11 = 205, level 25 = 440,
		/// level 41 = 820. An argAddInterval or argAdd2 of 0 divides by zero in double math, giving
		/// Infinity or NaN rather than throwing.
		/// </summary>
		public static double GetPrice(int argLevel, double argBase , double argAdd, double argAdd2, double argAddInterval, double argAddMax)
		{
			// 업그레이드 레벨 가격 정보
			/// 유닛 업그레이드 비용 결정식.
			/// 보통 ROUNDDOWN(5*C4^2.43+ROUNDDOWN(C4/3,0)*14) 형태이다.
			/// 5 = 기본 금액 ( 기본 Base 값 )
			/// C4^2.43  	= 이 부분의 승수는 보통 다 같음. 절대 건드리지 않음.
			/// (C4/3)		= (C4[레벨] / 단계별 항상 계수 증가 조건)
			/// 14			= 극 후반 비용 보너스 계수( 전체 최종 수치에 추가지급 금액 )
			/// 
			/// 최초 시작점 기준 , 종료 레벨 0 시작이시라면, level + 1 등으로 수치를 맞춰주세요.

			double upperBound = System.Math.Floor(argLevel / argAddInterval) * argAddInterval;
			double remain = argLevel - upperBound;
			double advanceLevel = System.Math.Round((argAddMax - argAdd) / argAdd2) * argAddInterval;
			double addCountLevel = argLevel > advanceLevel ? advanceLevel : upperBound;
			double addMaxLevel = System.Math.Max(0d, argLevel - advanceLevel);
			double addCount = System.Math.Floor((addCountLevel - 1d) / argAddInterval);
			double add = (addCount) / 2d * (2d + (addCount - 1d) * 1.0d);
			double ret1 = argBase - argAdd;
			double ret2 = add * argAddInterval * argAdd2;
			double ret3 = addCountLevel * argAdd;
			double ret4 = addMaxLevel * argAddMax;
			double ret5 = ret4 == 0 ? remain * (argAdd + upperBound / argAddInterval * argAdd2) : 0;

			// 계산식 산출
			double price = ret1 + ret2 + ret3 + ret4 + ret5;

			return price;
		}


	}

	public struct DropAmount
	{
		public static double GetAmount(int argStageNo, float argUnitMult, double argBase, double argAdd)
		{
			// Stage 1 yields argBase, and each later stage adds argAdd before the multiplier is
			// applied: base 10, add 2, stage 4, mult 1.5 gives (10 + 3 × 2) × 1.5 = 24.
			double result = (argBase + (argStageNo - 1) * argAdd) * argUnitMult;
			return result;
		}
    }

	
	[Serializable]
	public struct LevelStat
	{
		[SerializeField]
		private float m_base;
		[SerializeField]
		private float	m_add;

		public LevelStat(float argBase, float argAdd)
		{
			m_base = argBase;
			m_add = argAdd;
		}

		/// <summary> 레벨에 따른 스탯 수치 반환 </summary>
		public float GetStat(int argLevel)
		{
			return GetLevelStat(argLevel, m_base, m_add);
		}

		/// <summary> 레벨에 따른 스탯 수치 반환 </summary>
		public static float GetLevelStat(int argLevel, float argBase, float argAdd)
		{
			// Level 1 gives argBase; level 0 or below gives 0, not argBase − argAdd.
			if (argLevel > 0)
				return argBase + (argLevel - 1) * argAdd;

			return 0f;
		}
	}
}
