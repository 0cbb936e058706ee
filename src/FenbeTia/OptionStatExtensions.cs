/*
 * Extension helpers for stat options: they map deck types to their damage options, classify option
 * ids by numeric range, and build description text from lists of NOptionStat rows.
 */
using System.Collections.Generic;
using ObvaTro;
using UnityEngine;
using UnityEngine.UI;

namespace FenbeTia
{
	public static class OptionStatExtensions
	{
		public static string GetName ( this STAT_OPTION source )
		{
			return source.ToString();
		}

		/// <summary>
		/// Only HERO, TOWER and CAPTAIN have a damage option; any other deck type gives
		/// STAT_OPTION.NONE.
		/// </summary>
		public static STAT_OPTION GetDamageRateOption ( this DECK_TYPE argDeckType )
		{
			switch ( argDeckType )
			{
			case DECK_TYPE.HERO		: return STAT_OPTION.HERO_DAMAGE;
			case DECK_TYPE.TOWER	: return STAT_OPTION.TOWER_DAMAGE;
			case DECK_TYPE.CAPTAIN	: return STAT_OPTION.CAPTAIN_DAMAGE;
			}

			return STAT_OPTION.NONE;
		}

		public static STAT_OPTION GetDamageAddOption ( this DECK_TYPE argDeckType )
		{
			switch ( argDeckType )
			{
			case DECK_TYPE.HERO		: return STAT_OPTION.HERO_DAMAGE_ADD;
			case DECK_TYPE.TOWER	: return STAT_OPTION.TOWER_DAMAGE_ADD;
			case DECK_TYPE.CAPTAIN	: return STAT_OPTION.CAPTAIN_DAMAGE_ADD;
			}

			return STAT_OPTION.NONE;
		}

		/// <summary>
		/// Fills a localized format with one argument per list entry, in list order, so {0} is the
		/// first option. Each value is read at level max(1, argLevel). A null entry leaves its slot
		/// null. A null or empty list returns an empty string without localizing the format.
		/// </summary>
		public static string GetOptionDescription ( this string argFormat, List<NOptionStat> argOptions, int argLevel )
		{
			string strOption = string.Empty;
			if ( argOptions != null && argOptions.Count > 0 )
			{
				string[] strValues = new string[argOptions.Count];

				for ( int i = 0, icount = argOptions.Count; i < icount; i++ )
				{
					if ( argOptions[i] == null )
						continue;

					float fValue = argOptions[i].GetStat(Mathf.Max(1, argLevel));

					// Ids below 2000 are stored as fractions and scaled to percent: 0.125 becomes
					// 12.5 and prints as "12.5"; 7.0 prints as "7".
					if ( (int)argOptions[i].option < 2000 )
					{
						fValue *= 100.0f;
					}
					
					strValues[i] = fValue.ToString("0.##");
				}

				strOption = string.Format(argFormat.GetLocalizedString(), strValues);
	        }

	        return strOption;
		}

		public static void SetOptionDescription ( this Text source, string argFormat, List<NOptionStat> argOptions, int argLevel )
		{
			if ( source == null ) return;
			source.SetLocalizedText( GetOptionDescription(argFormat, argOptions, argLevel) );
		}

        /// <summary>
        /// Builds the text from each non-null row's own GetDescription at argLevel, combined
        /// through Attach with Environment.NewLine.
        /// </summary>
        public static string GetOptionDescription(this List<NOptionStat> argOptions, int argLevel)
        {
	        string strOption = string.Empty;
			if ( argOptions != null && argOptions.Count > 0 )
			{
				for ( int i = 0, icount = argOptions.Count; i < icount; i++ )
				{
					if ( argOptions[i] == null )
						continue;

					strOption = strOption.Attach( argOptions[i].GetDescription(argLevel), System.Environment.NewLine );
				}
	        }

	        return strOption;
        }

		/// <summary>
		/// Resolves each id through NOptionStat.GetTableData; ids with no row are skipped rather
		/// than stopping the loop.
		/// </summary>
		public static string GetOptionDescription( this List<int> argOptions, int argLevel )
        {
	        string strOption = string.Empty;
			if ( argOptions != null && argOptions.Count > 0 )
			{
				for ( int i = 0, icount = argOptions.Count; i < icount; i++ )
				{
					NOptionStat option = NOptionStat.GetTableData( argOptions[i] );
					if ( option == null ) continue;

					strOption = strOption.Attach( option.GetDescription(argLevel), System.Environment.NewLine );
				}
	        }

	        return strOption;
        }
        /// <summary>
        /// Unit options are ids in [1500, 2000) or ids of 2500 and up: 1700 and 2500 give true,
        /// 2200 gives false.
        /// </summary>
        public static bool IsUnitOption ( this STAT_OPTION argOption)
        {
            if ( ( (int)argOption >= 1500 && (int)argOption < 2000 ) || (int)argOption >= 2500 )
                return true;
            return false;
        }
	}
}
