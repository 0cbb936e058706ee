/*
 * Holds the damage and heal totals for one unit id, as created and fed by NDamageMeter. Damage
 * adds to the total and also to the default or active subtotal by skill action type; other types
 * count only in the total. Each add fires its static event with this meter, and onContribution
 * fires only when the unit's share of damage changes.
 */
using System;
using ObvaTro;
using static ObvaTro.EventEx;
using static ObvaTro.TimeManager;
using UnityEngine;


namespace FenbeTia
{
	/// <summary>
	/// 유닛이 준 데미지 수치 Model
	/// </summary>
	public class UnitDamageMeter
	{
		public static Type<UnitDamageMeter> onDamage = new Type<UnitDamageMeter>();
		public static Type<UnitDamageMeter> onHeal = new Type<UnitDamageMeter>();
		public static Type<UnitDamageMeter> onContribution = new Type<UnitDamageMeter>();

		private int m_iUnitID;
		private float m_fTotalDamage;
		private float m_fDefaultDamage;
		private float m_fActiveDamage;
		private float m_fTotalHeal;
		private float m_fContribution;

		public UnitDamageMeter(int argUnitID)
		{
			m_iUnitID = argUnitID;
			m_fTotalDamage = 0f;
			m_fDefaultDamage = 0f;
			m_fActiveDamage = 0f;
			m_fTotalHeal = 0f;
			m_fContribution = 0f;
		}

		public int unitID { get { return m_iUnitID; } }
		public float damageTotal { get { return m_fTotalDamage; } }
		public float damageDefault { get { return m_fDefaultDamage; } }
		public float damageActive { get { return m_fActiveDamage; } }
		public float healTotal { get { return m_fTotalHeal; } }
		public float contribution { get { return m_fContribution; } }

		public void AddDamage(float argAmount, SkillActionType argType)
		{
			m_fTotalDamage += argAmount;

			// Damage of any other action type still counts in the total, so the two subtotals can
			// add up to less than it.
			if (argType == SkillActionType.Default) m_fDefaultDamage += argAmount;
			else if (argType == SkillActionType.Active) m_fActiveDamage += argAmount;

			onDamage.Call(this);
		}

		public void AddHeal(float argAmount, SkillActionType argType)
		{
			m_fTotalHeal += argAmount;

			onHeal.Call(this);
		}

		public float GetContribution(float argTotalDamage)
		{
			// The share is this unit's damage over the whole; for example 30 of 120 gives 0.25. A
			// zero or negative total yields 0 instead of dividing.
			if (argTotalDamage > 0f) return m_fTotalDamage / argTotalDamage;
			return 0f;
		}

		public bool UpdateContribution(float argTotalDamage)
		{
			float contribution = GetContribution(argTotalDamage);

			// The check is an exact float comparison, so any different value counts as a change
			// and raises onContribution.
			if (contribution == m_fContribution) return false;

			m_fContribution = contribution;

			onContribution.Call(this);

			return true;
		}
	}
}
