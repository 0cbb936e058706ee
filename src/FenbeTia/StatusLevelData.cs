/*
 * A status modifier whose value grows linearly with level and can be capped, and that flattens to
 * a plain StatusData for one level.
 */
namespace FenbeTia
{
	using System;
	using UnityEngine;

	public class StatusLevelData : StatusData
	{
		public float LevelAddValue;

        public float MaxValue;

		public float GetLevelValue(int argLevel)
		{
			// Level 1 yields Value unchanged. For example, Value 10, LevelAddValue 2 and level 4
			// give 10 + 2 * 3 = 16.
			var levelValue = Value + (LevelAddValue * (argLevel - 1));
			if (MaxValue > 0.0f)
			{
				levelValue = Mathf.Min(MaxValue, levelValue);
			}

			return levelValue;
		}

		public StatusData GetStatusData(int argLevel)
		{
			return StatusData.Create(Type, GetLevelValue(argLevel), IsRate);
		}

		/// <summary>
		/// MaxValue stays at its default 0 here, so GetLevelValue applies no cap to objects built
		/// this way.
		/// </summary>
		public static new StatusLevelData Create(StatusType type, float value, float addValue, bool isRate)
		{
			return new StatusLevelData()
			{
				Type = type,
				Value = value,
				LevelAddValue = addValue,
				IsRate = isRate
			};
		}
	}
}
