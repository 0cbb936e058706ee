/*
 * Writes objects to files with BinaryFormatter and reads them back from a file, a byte array or a
 * stream. The read overloads funnel into the stream version. Every read layer logs a failure and
 * returns the caller's default, so a missing file, corrupt data or a wrong type does not throw to
 * the caller.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace ObvaTro 
{
	public class   Serializer
	{
		public	static 		void	Serialize<TKey, TValue>( string szFilePath, ref Dictionary<TKey, TValue> TableData )
		{
			// There is no try here, so I/O or serialization errors propagate to the caller, unlike
			// the generic overload below. An existing file is overwritten.
			using (  StreamWriter sw = new StreamWriter( szFilePath ) )
			{
				BinaryFormatter 	bf = new BinaryFormatter();
				bf.Serialize( sw.BaseStream, TableData );
				sw.Close();
			}
		}

		public static bool Serialize<T>( string szFilePath, ref T Value )
		{
			try
			{
				using ( StreamWriter sw = new StreamWriter( szFilePath ) )
				{
					BinaryFormatter 	bf = new BinaryFormatter();
					bf.Serialize( sw.BaseStream, Value );
					sw.Close();
				}
				
				return true;
			}
			catch ( System.Exception )
			{
				// Any failure, including a type not marked serializable, is reported only as
				// false.
				return false;
			}
		}

		public static T DeSerialize<T>( string szFilePath, BinaryFormatter bin = null, T defaultValue = default(T) )
		{
			try
			{
				using ( FileStream fs = File.Open( szFilePath, FileMode.Open ) )
				{
					return DeSerialize<T>( fs, bin, defaultValue );
				}
			}
			catch ( System.Exception ex )
			{
				DebugEmpty.LogErrorFormat ( "DeSerialize Error!! \n{0} \nfile path = {1}", ex, szFilePath );
				return defaultValue;
			}
		}
		
		public static T DeSerialize<T>( byte[] buffer, BinaryFormatter bin = null, T defaultValue = default(T) )
		{
			try
			{
				using ( MemoryStream 	ms = new MemoryStream( buffer ) )
				{
					return DeSerialize<T>( ms, bin, defaultValue );
				}
			}
			catch ( System.Exception ex )
			{
				DebugEmpty.LogErrorFormat ( "DeSerialize Error!! \n{0} \nbyte[] = {1}", ex, buffer );
				return defaultValue;
			}
		}
		
		public static T DeSerialize<T>( Stream stream, BinaryFormatter bin = null, T defaultValue = default(T) )
		{
			try
			{
				if ( bin == null )
				{
					// A fresh formatter has none of the surrogates that PrefsData registers.
					bin = new BinaryFormatter();
				}
				
				var		obj = bin.Deserialize( stream );
				// A stored object of another type throws InvalidCastException, which is caught
				// below and turned into defaultValue.
				return (T)obj;
			}
			catch ( System.Exception ex )
			{
				DebugEmpty.LogErrorFormat ( "DeSerialize Error!! \n{0} \nStream = {1}", ex, stream );
				return defaultValue;
			}
		}
	}
}
