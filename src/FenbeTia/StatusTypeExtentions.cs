/*
 * Cached arrays of the StatusType enum values, plus helpers that put a status value into a
 * description text.
 */
namespace FenbeTia
{
	using System;

	public static class StatusTypeExtentions
	{
		static int[] _numericValues;
		/// <summary>
		/// Filled on first access, and every later call returns that same array instance.
		/// </summary>
		public static int[] NumericValues
		{
			get
			{
				if (_numericValues == null)
				{
					_numericValues = Enum.GetValues(typeof(StatusType)) as int[];
				}
				return _numericValues;
			}
		}

		static StatusType[] _values;
		public static StatusType[] Values
		{
			get
			{
				if (_values == null)
				{
					_values = Enum.GetValues(typeof(StatusType)) as StatusType[];
				}
				return _values;
			}
		}

        public static string GetDescriptionKey(this StatusType source)
		{
			// For example, Armor gives "[Armor]".
			return string.Format("[{0}]", source.ToString());
		}

		/// <summary>
		/// Replaces every occurrence of the key with the value rounded to one decimal. For example,
		/// "Armor +[Armor]" with 12.34 gives "Armor +12.3", and a value of 12 gives "12". Text
		/// without the key comes back unchanged.
		/// </summary>
		public static string CreateDescription(this StatusType argStatusType, float argStatusValue, string argText)
		{
			string ret	= argText;

			var statusKey	= GetDescriptionKey(argStatusType);
			if(argText.Contains(statusKey))
			{
				ret	= argText.Replace(statusKey, argStatusValue.ToString("0.#"));
			}

			return ret;
		}
	}
}
