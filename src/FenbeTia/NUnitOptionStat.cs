/*
 * Accumulates stat option values for one unit id in a dictionary keyed with StatOptionComparer.
 * AddOption adds to the stored total and broadcasts the new total with the unit id through the
 * static onUnitOption event.
 */
using System.Collections.Generic;
using ObvaTro;

namespace FenbeTia
{
	public class NUnitOptionStat
	{
		public static EventEx.Type<int, STAT_OPTION, float> onUnitOption = new EventEx.Type<int, STAT_OPTION, float>();

		private int m_iUnitID = 0;
		public int unitID { get { return m_iUnitID; } }
		Dictionary<STAT_OPTION, float> m_dicOptions = new Dictionary<STAT_OPTION, float>( StatOptionComparer.Instance );
		public Dictionary<STAT_OPTION, float> options { get { return m_dicOptions; } }

		public NUnitOptionStat ( int argUnitID )
		{
			m_iUnitID = argUnitID;
		}

		public float GetOption( STAT_OPTION argOption )
		{
			float fStat = 0.0f;
			m_dicOptions.TryGetValue( argOption, out fStat );
			return fStat;
		}

		public float AddOption ( STAT_OPTION argOption, float argValue)
		{
			float fCurValue = GetOption(argOption);
			// A zero delta returns the current value without storing or raising the event.
			// Example: current 0.1 plus 0.05 stores 0.15 and calls onUnitOption(unitID, option,
			// 0.15).
			if ( argValue == 0.0f ) return fCurValue;

			float fNewValue = fCurValue + argValue;
			m_dicOptions[argOption] = fNewValue;
			onUnitOption.Call ( m_iUnitID, argOption, fNewValue );

			return fNewValue;
		}
	}
}
