/*
 * Tracks a unit's stat values by layering level-scaled base values, named buffs and named debuffs,
 * and keeps a per-type cache of the clamped final values. The constructor copies the unit's base
 * and per-level tables into StatusMap through InitStatus. InitLevel or OnChangedLevel then
 * computes the level-adjusted UnitBase entries. Buff and debuff add and remove calls record each
 * modifier under its name, recompute only the affected types through GetStatusFinalValue, and
 * report each new value to the onStatusChanged callback. GetValue reads the cache, so it returns
 * the value from the last recomputation.
 */
namespace FenbeTia
{
	using System;
	using System.Linq;
	using System.Collections.Generic;
	using ObvaTro;

	public class StatusSystem
	{
		/// <summary>
		/// Base holds the raw table value and UnitLevel holds the per-level increment. UnitBase
		/// holds the level-adjusted value that GetStatusFinalValue starts from. Rate maps use the
		/// same keys for multipliers.
		/// </summary>
		public enum Category
		{
			None,

			Base,

            UnitLevel,

			Buff,

            Debuff,

			UnitBase
		}

		[Serializable]
		public class StatusTypeComparer : IEqualityComparer<StatusType>
		{
			internal static readonly StatusTypeComparer Instance	= new StatusTypeComparer();
			public bool Equals(StatusType x, StatusType y)
			{
				return x == y;
			}

			public int GetHashCode(StatusType obj)
			{
				return (int)obj;
			}
		}

		[Serializable]
		public class CategoryTypeComparer : IEqualityComparer<Category>
		{
			internal static readonly CategoryTypeComparer Instance	= new CategoryTypeComparer();

			public bool Equals(Category x, Category y)
			{
				return x == y;
			}

			public int GetHashCode(Category obj)
			{
				return (int)obj;
			}
		}

		#region Events
		/// <summary>
		/// Receives each recomputed status type with its new final value, after the cache has been
		/// updated.
		/// </summary>
		System.Action<StatusType, float>		_onStatusChanged;
		#endregion

		#region Member variables
		/// <summary>
		/// Flat values per status type and category. StatusRateMap, on the next line, holds the
		/// matching rate values.
		/// </summary>
		protected MultiKeyDictionary<StatusType, Category, float>				StatusMap;

		protected MultiKeyDictionary<StatusType, Category, float>				StatusRateMap;

		/// <summary>
		/// Remembers the modifiers each buff name applied, so removing or replacing a buff can undo
		/// exactly those entries.
		/// </summary>
		protected Dictionary<string, StatusData[]>								BuffNameMap;

		/// <summary>
		/// Per status type, the flat amount each buff name contributes. A name appears at most once
		/// per type because adding it again overwrites its entry.
		/// </summary>
		protected MultiKeyDictionary<StatusType, string, float>					BuffStatusMap;

		protected MultiKeyDictionary<StatusType, string, float>					BuffStatusRateMap;

		protected Dictionary<string, StatusData[]>								DebuffNameMap;

		protected MultiKeyDictionary<StatusType, string, float>					DebuffStatusMap;

		protected MultiKeyDictionary<StatusType, string, float>					DebuffStatusRateMap;

		/// <summary>
		/// Final clamped value per status type. InitStatus fills every enum value with 0, and the
		/// recompute paths then overwrite entries.
		/// </summary>
		protected IDictionary<StatusType, float>								StatusCache;

		protected int						UnitTableId;

		protected UnitObjectType			UnitObjectType;
		#endregion

		protected int						UnitLevel;

		/// <summary>
		/// A null unit returns before InitStatus, so every map stays unassigned.
		/// </summary>
		public StatusSystem(Unit argUnit, Action<StatusType, float> onStatusChanged)
		{
			if (argUnit == null)
				return;

			UnitTableId			= argUnit.Id;
			UnitObjectType		= argUnit.UnitObjectType;
			_onStatusChanged	= onStatusChanged;

			// Init status
			InitStatus(argUnit.Status, argUnit.StatusPerLevel, UnitObjectType);
		}

		/// <summary>
		/// Reads the cached value and does not recompute it, so it reflects the last level or buff
		/// change.
		/// </summary>
		public float GetValue(StatusType type)
		{
			return StatusCache[type];
		}

		/// <summary>
		/// Returns the level-adjusted value before any buffs, debuffs or clamping.
		/// </summary>
		public float GetBaseValue(StatusType type)
		{
			return StatusMap[type][Category.UnitBase];
		}

		/// <summary>
		/// Scratch accumulator reused for each sum inside GetStatusFinalValue, and reset to 0
		/// before each one.
		/// </summary>
		private float _temp;

		/// <summary>
		/// Armor and magic resistance only get a floor, attack speed gets both bounds from
		/// StatusRule, and the two mana speeds only get a ceiling. Any other type passes through
		/// unchanged.
		/// </summary>
		private static float ClampValue(StatusType type, float value)
		{
			switch (type)
            {
                case StatusType.Armor:
                    return Math.Max(StatusRule.Data.MinimumArmor, value);
                case StatusType.MagicResistance:
                    return Math.Max(StatusRule.Data.MinimumMagicResistance, value);
                case StatusType.AttackSpeed:
                    return UnityEngine.Mathf.Clamp(value, StatusRule.Data.MinimumAttackSpeed, StatusRule.Data.MaximumAttackSpeed);
                case StatusType.SpellCooldownReduction:
                    return UnityEngine.Mathf.Clamp(value, 0.0f, 0.4f);
                case StatusType.ManaRegenerationSpeed:
                    return Math.Min(value, 3.0f);
                case StatusType.ChampionManaRegenerationSpeed:
                    return Math.Min(value, GameRule.Data.MaxChampionManaRegenerationSpeed);
                default:
					return value;
			}
		}
			
		// changed unit Id

		#region On changed unit Id
		public void OnPolyMorphed(int unitTableId)
		{
		}

		public void OnPolyMorphReleased(int unitTableId)
		{
		}
		#endregion

		#region Update status

		/// <summary>
		/// Writes each entry into the flat or rate map under the given category, then recomputes
		/// and reports that type immediately, one entry at a time.
		/// </summary>
		private void UpdateStatus(Category category, StatusData[] statusDatas)
		{
			if (statusDatas == null)
			{
				return;
			}

			foreach (var item in statusDatas)
			{
				var statusType = item.Type;

				if (item.IsRate)
				{
					StatusRateMap[statusType][category] = item.Value;
				}
				else
				{
					StatusMap[statusType][category] = item.Value;
				}

				StatusCache[statusType] = GetStatusFinalValue(statusType);

				_onStatusChanged.Invoke(statusType, StatusCache[statusType]);
			}
		}
		#endregion

		#region On buff events
		public void OnBuffAdded(string buffName, StatusData[] statusDatas)
		{
			// Reapplying an existing buff name replaces it. The old modifiers are kept so that
			// types they touched but the new set does not are still recomputed.
			var oldDatas	= BuffNameMap.ContainsKey(buffName) ? BuffNameMap[buffName] : new StatusData[0];
			if (BuffNameMap.ContainsKey(buffName))
			{
				RemoveBuff(buffName);	
			}

			BuffNameMap[buffName] = statusDatas;

			foreach (var item in statusDatas)
			{
				if (item.IsRate)
				{
					BuffStatusRateMap[item.Type][buffName] = item.Value;
				}
				else
				{
					BuffStatusMap[item.Type][buffName] = item.Value;
				}
			}

			// For example, old types {Armor, AttackSpeed} and new types {Armor} give {Armor,
			// AttackSpeed}, so AttackSpeed drops back after its old entry is removed.
			var affectedTypes	= statusDatas.Select(s => s.Type).Concat(oldDatas.Select(s => s.Type).Except(statusDatas.Select(s => s.Type)));
			foreach (var item in affectedTypes)
			{
				StatusCache[item]	= GetStatusFinalValue(item);

				_onStatusChanged.Invoke(item, StatusCache[item]);
			}
		}

		public void OnBuffRemoved(string buffName)
		{
			// An unknown name only logs a warning. No state changes and no callback fires.
			if (!BuffNameMap.ContainsKey(buffName))
			{
				DebugEmpty.LogWarningFormat("Failed to remove buff : does not exist [{0}]", buffName);
				return;
			}

			var statusDatas	= BuffNameMap[buffName];

			RemoveBuff(buffName);

			// The modifiers are read before RemoveBuff deletes the name entry, because they are
			// needed to find the types to recompute.
			var affectedTypes	= statusDatas.Select(s => s.Type);
			foreach (var item in affectedTypes)
			{
				StatusCache[item]	= GetStatusFinalValue(item);

				_onStatusChanged.Invoke(item, StatusCache[item]);
			}
		}

		/// <summary>
		/// Requires the name to be present, because the indexer lookup throws otherwise. Each
		/// modifier is removed from the rate map or the flat map, matching how OnBuffAdded stored
		/// it.
		/// </summary>
		private void RemoveBuff(string buffName)
		{
			var statusDatas	= BuffNameMap[buffName];

			foreach (var item in statusDatas)
			{
				if (item.IsRate)
				{
					BuffStatusRateMap[item.Type].Remove(buffName);
				}
				else
				{
					BuffStatusMap[item.Type].Remove(buffName);
				}
			}

			BuffNameMap.Remove(buffName);
		}
		#endregion

		#region On deBuff events
		public void OnDebuffAdded(string debuffName, StatusData[] statusDatas)
		{
			// Mirrors the buff path, but these amounts are later subtracted in
			// GetStatusFinalValue.
			var oldDatas	= DebuffNameMap.ContainsKey(debuffName) ? DebuffNameMap[debuffName] : new StatusData[0];
			if (DebuffNameMap.ContainsKey(debuffName))
			{
				RemoveDebuff(debuffName);
			}

			DebuffNameMap[debuffName] = statusDatas;

			foreach (var item in statusDatas)
			{
				if (item.IsRate)
				{
					DebuffStatusRateMap[item.Type][debuffName] = item.Value;
				}
				else
				{
					DebuffStatusMap[item.Type][debuffName] = item.Value;
				}
			}

			var affectedTypes	= statusDatas.Select(s => s.Type).Concat(oldDatas.Select(s => s.Type).Except(statusDatas.Select(s => s.Type)));
			foreach (var item in affectedTypes)
			{
				StatusCache[item]	= GetStatusFinalValue(item);

				_onStatusChanged.Invoke(item, StatusCache[item]);
			}
		}

		public void OnDebuffRemoved(string debuffName)
		{
			if (!DebuffNameMap.ContainsKey(debuffName))
			{
                DebugEmpty.LogWarningFormat("Failed to remove debuff : does not exist [{0}]", debuffName);
                return;
			}

			var statusDatas	= DebuffNameMap[debuffName];
			RemoveDebuff(debuffName);

			var affectedTypes	= statusDatas.Select(s => s.Type);
			foreach (var item in affectedTypes)
			{
				StatusCache[item]	= GetStatusFinalValue(item);

				_onStatusChanged.Invoke(item, StatusCache[item]);
			}
		}

		private void RemoveDebuff(string debuffName)
		{
			var statusDatas	= DebuffNameMap[debuffName];

			foreach (var item in statusDatas)
			{
				if (item.IsRate)
				{
					DebuffStatusRateMap[item.Type].Remove(debuffName);
				}
				else
				{
					DebuffStatusMap[item.Type].Remove(debuffName);
				}
			}

			DebuffNameMap.Remove(debuffName);
		}
		#endregion

		/// <summary>
		/// Builds every map and seeds each status type: Base from the table, UnitLevel from the
		/// per-level table, rates 0, and UnitBase and cache 0 until a level is set.
		/// </summary>
		private void InitStatus(Dictionary<StatusType, float> status, Dictionary<StatusType, float> statusPerLevel, UnitObjectType unitObjectType)
		{
			StatusMap						 = new MultiKeyDictionary<StatusType, Category, float>(StatusTypeComparer.Instance, CategoryTypeComparer.Instance);
			StatusRateMap					 = new MultiKeyDictionary<StatusType, Category, float>(StatusTypeComparer.Instance, CategoryTypeComparer.Instance);

			BuffNameMap						 = new Dictionary<string, StatusData[]>();
			BuffStatusMap					 = new MultiKeyDictionary<StatusType, string, float>(StatusTypeComparer.Instance);
			BuffStatusRateMap				 = new MultiKeyDictionary<StatusType, string, float>(StatusTypeComparer.Instance);

			DebuffNameMap					 = new Dictionary<string, StatusData[]>();
			DebuffStatusMap					 = new MultiKeyDictionary<StatusType, string, float>(StatusTypeComparer.Instance);
			DebuffStatusRateMap				 = new MultiKeyDictionary<StatusType, string, float>(StatusTypeComparer.Instance);

			StatusCache						 = new Dictionary<StatusType, float>(StatusTypeComparer.Instance);

			var statusTypeList	= StatusTypeExtentions.Values;
			int count			= statusTypeList.Length;
			for (var i = 0; i < count; i++)
			{
				var value	= statusTypeList[i];

				var baseValue	= 0f;
				// A type missing from the table reads as 0, because TryGetValue leaves the default
				// value.
				status.TryGetValue (value, out baseValue);
				StatusMap[value][Category.Base]		= baseValue;
				StatusRateMap[value][Category.Base]	= 0.0f;

				var statusPerLevelValue	= 0f;
				statusPerLevel.TryGetValue (value, out statusPerLevelValue);
				StatusMap[value][Category.UnitLevel] = statusPerLevelValue;
				StatusRateMap[value][Category.UnitLevel] = 0.0f;

				StatusMap[value][Category.UnitBase]	= 0.0f;
				StatusCache[value]					= 0.0f;
			}
		}

		#region Set unit level
		public void InitLevel(int argLevel)
		{
			UnitLevel	= argLevel;

			// Passes false, so the initial level fills UnitBase and the cache without firing the
			// callback.
			UpdateUnitBase(false);
		}

		public void OnChangedLevel(int argLevel)
		{
			UnitLevel	= argLevel;

			UpdateUnitBase();
		}

		private void UpdateUnitBase(bool argNoticeChanged = true)
		{
			var statusTypeList	= StatusTypeExtentions.Values;
			int count			= statusTypeList.Length;
			for (var i = 0; i < count; i++)
			{
				var statusType		= statusTypeList[i];

				// 최종 계산 : (Base + LevelBase * (Level - 1)) * (1 + rate * (Level - 1))
				var current	= StatusMap[statusType][Category.Base];
				current		+= StatusMap[statusType][Category.UnitLevel] * (UnitLevel - 1);
				// With the UnitLevel rate at its initial 0, the factor is 1. For example, Base
				// 100, per-level 10 and level 3 give (100 + 10 * 2) * 1 = 120.
				current		*= 1 + StatusRateMap[statusType][Category.UnitLevel] * (UnitLevel - 1);

				var prev	= StatusMap[statusType][Category.UnitBase];
				// Unchanged types are skipped, so they neither recompute nor notify.
				if (current == prev)
					continue;

				StatusMap[statusType][Category.UnitBase] = current;

				var cache	= GetStatusFinalValue(statusType);
				StatusCache[statusType]	= cache;

				if (argNoticeChanged)
					_onStatusChanged.Invoke(statusType, cache);
			}
		}
		#endregion

		/// <summary>
		/// Computes (UnitBase + buff flats − debuff flats) * (1 + buff rates − debuff rates), then
		/// clamps. For example, 120 + 30 − 10 = 140, and rates 0.2 − 0.1 give 140 * 1.1 = 154.
		/// </summary>
		private float GetStatusFinalValue(StatusType type)
		{
			var value	= StatusMap[type][Category.UnitBase];

			_temp		= 0.0f;
			foreach (var item in BuffStatusMap[type])
			{
				_temp  += item.Value;
			}
			value	+= _temp;

			_temp	= 0.0f;
			foreach (var item in DebuffStatusMap[type])
			{
				_temp  += item.Value;
			}
			value	-= _temp;

			_temp	= 0.0f;
			foreach (var item in BuffStatusRateMap[type])
			{
				_temp  += item.Value;
			}

			foreach (var item in DebuffStatusRateMap[type])
			{
				_temp  -= item.Value;
			}

			value	*= 1 + _temp;

			return ClampValue(type, value);
		}
	}
}
