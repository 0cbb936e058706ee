/*
 * Loads a lookup table from a JSON array in a Resources text asset, optionally decrypted first,
 * and keys it by each row's Id. The self-referencing constraint gives each derived row type its
 * own static table, which LoadTable fills and GetTableDataInternal reads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

namespace ObvaTro
{
	public class JsonData<TKey, TValue> 
		where					TValue	: JsonData<TKey, TValue>
	{
		protected static IDictionary<TKey, TValue>		s_table;
		
		public virtual TKey		Id							{ get; protected set; }
		
		protected static TValue GetTableDataInternal( TKey argKey )
		{
			// s_table is null until LoadTable runs, so calling this first throws
			// NullReferenceException.
			TValue 		v = null;
			s_table.TryGetValue( argKey, out v );	// v = null if false value been return.
			return		v;
		}
		
		public static void LoadTable ( string fileName, bool argEncrypted )
		{
			string 	jsonData = LoadFileFromResources( fileName, argEncrypted );
			if ( string.IsNullOrEmpty( jsonData ) )
			{
				DebugEmpty.LogErrorFormat ("{0}.Load({1}, {2}) is failed - loading failed", typeof(TValue).Name, fileName, argEncrypted); 
			}
			else
			{
				TValue[]	tableArray = FenbeTia.JsonHelper.DeserializeObject<TValue[]>(jsonData);
				if ( tableArray == null )
				{
					DebugEmpty.LogErrorFormat ("{0}.Load({0}, {1}) is failed - parsing failed", typeof(TValue).Name, fileName, argEncrypted); 
				}
				else
				{
					// ToDictionary throws on duplicate Ids, and that exception is not caught here.
					s_table = tableArray.ToDictionary ( c => c.Id, c => c );
				}
			}
			
			// A failed load keeps any table from an earlier successful load. Otherwise it installs
			// an empty table, so lookups return null.
			if ( s_table == null )
			{
				s_table = new Dictionary<TKey, TValue>();
			}
		}


		private static string LoadFileFromResources( string fileName, bool isEncrypted = false )
		{
			TextAsset txt = UnityEngine.Resources.Load( fileName, typeof( TextAsset ) ) as TextAsset;
			if ( txt == null )
				return string.Empty;

			if ( isEncrypted )
			{
				return AesEncryptor.DecryptString( txt.text );
			}
			else
			{
				return txt.text;
			}
		}

		public static T[] getJsonArray<T>(string json)
		{
			// JsonUtility cannot parse a top-level array, so the text is wrapped as the array
			// field of Wrapper. For example, "[1,2]" becomes { "array": [1,2]}.
			string newJson = "{ \"array\": " + json + "}";
			JsonData<TKey, TValue>.Wrapper<T> wrapper = JsonUtility.FromJson<JsonData<TKey, TValue>.Wrapper<T>>(newJson);
			return wrapper.array;
		}

		public static string arrayToJson<T>(T[] array)
		{
			JsonData<TKey, TValue>.Wrapper<T> wrapper = new JsonData<TKey, TValue>.Wrapper<T>();
			wrapper.array = array;
			return JsonUtility.ToJson(wrapper);
		}

		[Serializable]
		private class Wrapper<T>
		{
			public T[] array;
		}
	}
}
