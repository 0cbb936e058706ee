/*
 * Keeps battle totals in static state: damage that ally units deal to non-ally targets, healing
 * they give to ally targets, and gold and player experience dropped by enemies. AddDamageMeter is
 * the entry point; it routes each HP change to AddDamage or AddHeal, which key one UnitDamageMeter
 * per actor OriginalUnitId and create it on first use. After each damage entry every meter's share
 * of total damage is recomputed, and onContributions fires if any share changed. The component
 * subscribes in Start to stage starts, which reset everything through ClearMeters, and to enemy
 * money drops, and unsubscribes in OnDestroy.
 */
using System;
using System.Collections.Generic;
using ObvaTro;
using UnityEngine;
using static ObvaTro.EventEx;


namespace FenbeTia
{
	/// <summary>
	/// 전투 중 일어난 데미지 수치 정보를 관리
	/// </summary>
	public class NDamageMeter : MonoBehaviour
	{
		public static Type<Dictionary<int, UnitDamageMeter>> onContributions = new Type<Dictionary<int, UnitDamageMeter>>();
		public static EventEx.Type onClear = new EventEx.Type();

		private static float s_fTotalDamage = 0f;
		private static float s_fTotalHeal = 0f;
		private static Dictionary<int, UnitDamageMeter> s_dicDamageMeter = new Dictionary<int, UnitDamageMeter>();
		private static double s_earnGold = 0;
		private static double s_earnExp = 0;

		[SerializeField] private bool m_bEnableLog;

		public static float totalDamage { get { return s_fTotalDamage; } }

		public static float totalHeal { get { return s_fTotalHeal; } }

		public static Dictionary<int, UnitDamageMeter> meters { get { return s_dicDamageMeter; } }

		public static double earnGold { get { return s_earnGold; } }

		public static double earnExp { get { return s_earnExp; } }

		#region Static Methods
		public static void AddDamageMeter(SkillSystem.Argument argSkillArg, NUnitObject argTarget, float argHpDiff)
		{
			// Only ally actors are metered; a null argument or actor ends the call without
			// recording anything.
			if (argSkillArg == null || argSkillArg.Actor == null || argSkillArg.Actor.IsAlly == false) return;
			// A zero change is neither damage nor heal, so it is dropped before any meter is
			// created.
			if (argTarget == null || argHpDiff == 0f) return;

			// The sign picks the kind: a negative change counts as damage only against a non-ally
			// target, a positive one as heal only on an ally target. For example, -120 on an enemy
			// adds 120 damage, while -120 on an ally is ignored.
			if (argHpDiff < 0f)
			{
				if (argTarget.IsAlly == false)
				{
					// Negated so stored damage is positive.
					AddDamage(argSkillArg.Actor.OriginalUnitId, -argHpDiff, argSkillArg.SkillActionType);
				}
			}
			else
			{
				if (argTarget.IsAlly)
				{
					AddHeal(argSkillArg.Actor.OriginalUnitId, argHpDiff, argSkillArg.SkillActionType);
				}
			}
		}

		private static void AddDamage(int argUnitID, float argAmount, SkillActionType argType)
		{
			UnitDamageMeter meter = null;

			s_dicDamageMeter.TryGetValue(argUnitID, out meter);

			if (meter == null)
			{
				meter = new UnitDamageMeter(argUnitID);
				s_dicDamageMeter[argUnitID] = meter;
			}

			s_fTotalDamage += argAmount;
			meter.AddDamage(argAmount, argType);

			// Only damage changes the total that shares are based on, so AddHeal skips this
			// recomputation.
			if (UpdateContribution())
			{
				onContributions.Call(meters);
			}
		}

		private static void AddHeal(int argUnitID, float argAmount, SkillActionType argType)
		{
			UnitDamageMeter meter = null;

			s_dicDamageMeter.TryGetValue(argUnitID, out meter);

			if (meter == null)
			{
				meter = new UnitDamageMeter(argUnitID);
				s_dicDamageMeter[argUnitID] = meter;
			}

			s_fTotalHeal += argAmount;
			meter.AddHeal(argAmount, argType);
		}

		private static bool UpdateContribution()
		{
			bool bOk = false;

			foreach (var meter in s_dicDamageMeter)
			{
				if (meter.Value == null) continue;

				// The |= keeps calling every meter, so each one updates its share even after an
				// earlier one reported a change.
				bOk |= meter.Value.UpdateContribution(totalDamage);
			}

			return bOk;
		}

		public static void ClearMeters()
		{
			s_fTotalDamage = 0f;
			s_fTotalHeal = 0f;
			s_dicDamageMeter.Clear();
			s_earnGold = 0;
			s_earnExp = 0;

			onClear.Call();
		}
		#endregion

		#region Event Callback
		/// <summary>
		/// Meters, gold and experience reset at the start of each stage.
		/// </summary>
		private void OnStartStage(IStageData argStage, int argStageNo)
		{
			ClearMeters();
		}
		#endregion

		private void OnEnemyDropMoney(CURRENCY argCurrency, double argAmount)
		{
			if (argCurrency == CURRENCY.GOLD)
			{
				s_earnGold += argAmount;
			}
            else if(argCurrency == CURRENCY.PLAYER_EXP)
            {
                s_earnExp += argAmount;
            }
		}

		void OnDestroy()
		{
			NGameController.onStartStage.Delete(OnStartStage);
			NUnitEnemy.onDropMoney.Delete(OnEnemyDropMoney);
		}

		void Start()
		{
			NGameController.onStartStage.Add(OnStartStage);
			NUnitEnemy.onDropMoney.Add(OnEnemyDropMoney);
		}
	}
}
