/*
 * Read-only view of an attendance entry's texts, icon path and reward list.
 */
using System.Collections.Generic;

namespace FenbeTia
{
	public interface IAttendanceData
	{
		string name { get; }
		string description { get; }
		string iconPath { get; }
		List<CurrencyAmount> rewards { get; }
	}
}
