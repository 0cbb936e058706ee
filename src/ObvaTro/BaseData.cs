/*
 * Keeps one static key-to-value table per closed generic type, read through GetData, and runs a
 * caller-supplied loader delegate on a text blob to fill it.
 */
using UnityEngine;
using System.Collections.Generic;


namespace ObvaTro
{
	#region BaseData
	public class BaseData<TKey, TValue> 
	{
		protected static Dictionary<TKey, TValue> 						s_dicData = new Dictionary<TKey, TValue>();

		public static Dictionary<TKey, TValue>							dictionary
		{
			get { return s_dicData; }
		}

		/// <summary>
		/// A missing key returns default(TValue), with nothing logged.
		/// </summary>
		public static TValue		GetData(TKey newKey)
		{
			TValue	value = default(TValue);
			s_dicData.TryGetValue( newKey, out value );
			return value;
		}

		static EventEx.TypeCheck<bool, string>							s_dataLoader;
		
		protected	static	bool	LoadData(string szData, EventEx.Check<bool, string> dataLoader)
		{
			if ( dataLoader == null)
				return false;
			
			return dataLoader( szData );
		}
	}
	#endregion
}
