/*
 * Maps an ISO currency code such as USD to its local symbol by scanning the specific cultures, and
 * caches each code it finds in a static dictionary so later calls skip the scan.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

namespace ObvaTro
{
	public static class CurrencyCodeMapper
	{
		static readonly Dictionary<string, string> s_dicSymbolsByCode = new Dictionary<string, string>();

		public static string GetCurrencySymbolByCode(string argCode)
		{
			string szSymbol = string.Empty;

			// When TryGetValue misses, it sets szSymbol to null, so a code that no region matches
			// returns null; that code is not cached, so every call with it rescans all cultures.
			if ( !s_dicSymbolsByCode.TryGetValue(argCode, out szSymbol) )
			{
				CultureInfo[] ci = CultureInfo.GetCultures(CultureTypes.SpecificCultures);
				if (ci != null)
				{
					for (int iIndex = 0, iCount = ci.Length; iIndex < iCount; ++iIndex)
					{
						if (ci[iIndex] == null)
						{
							continue;
						}

						RegionInfo ri = new RegionInfo(ci[iIndex].Name);
						// Several regions can share a currency, and the first culture in the
						// enumeration decides which symbol is cached.
						if (ri.ISOCurrencySymbol == argCode)
						{
							szSymbol = ri.CurrencySymbol;
							s_dicSymbolsByCode[argCode] = szSymbol;
							break;
						}
					}
				}
			}

			return szSymbol;
		}
	}
}
