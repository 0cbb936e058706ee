/*
 * Wraps values stored under a key in encrypted player prefs as serializable structs that cache the
 * value and notify subscribers when it is set. PrefsString rereads storage on every get and writes
 * only when the new string differs. PrefsData<T> loads once, lazily, then saves on every set,
 * storing T as Base64 text produced by a BinaryFormatter with Vector3 and Vector2 surrogates.
 * Being structs, each copy carries its own cache and initialized flag.
 */
using UnityEngine;
using System;


namespace ObvaTro
{
	/// <summary>
	/// 암호화된 Prefs에 저장되는 문자열 프로퍼티
	/// </summary>
	[Serializable]
	public struct PrefsString : IComparable, IComparable<PrefsString>, IEquatable<PrefsString>
	{
		[SerializeField] private string				m_szKey;
		
		private string								m_currentValue;
		private bool								m_bInitialized;
		
		private	EventEx.Type<string>				m_onChanged;	// 값이 변경될 때 호출되는 콜백
		
		public PrefsString ( string newKey, string defaultValue = "" )
		{
			m_szKey = newKey;
			m_currentValue = defaultValue;
			m_bInitialized = false;
		
			m_onChanged = default;
		}
		
		public string Value
		{
			get
			{
				// Every read goes to storage, with the cached value as fallback, so a value
				// written by another copy or elsewhere is seen.
				m_currentValue = EncryptPrefs.GetString( m_szKey, m_currentValue );
				m_bInitialized = true;
				return m_currentValue;
			}
			set
			{
				bool bChanged = false;
				if ( m_bInitialized == false )
				{
					// The first comparison goes through the getter, which loads the stored value
					// and sets the initialized flag. Example: with "a" stored, assigning "a"
					// writes nothing and fires no callback.
					bChanged = Value != value;
				}
				else
				{
					bChanged = m_currentValue != value;
				}

				// 변경된 내용이 없으면 아무 일도 하지 않는다
				if ( bChanged == false)
					return ;

				m_currentValue = value;
			
				// Prefs에 값을 저장
				EncryptPrefs.SetString(m_szKey, m_currentValue);
			
				// 콜백 실행
				m_onChanged.Call( m_currentValue );
			}
		}
		
		public void Subscribe( EventEx.On<string> onChanged, bool bCallbackNow = false )
		{
			m_onChanged.Add( onChanged );
			
			if ( bCallbackNow && onChanged != null )
			{
				onChanged( this.Value );
			}
		}
			
		public void Unsubscribe( EventEx.On<string> onChanged )
		{
			m_onChanged.Delete( onChanged );
		}
		
		#region Override
		/// <summary>
		/// The conversion works on a copy, so reading through it does not mark the original as
		/// initialized.
		/// </summary>
		public static implicit operator string( PrefsString x )
		{
			return x.Value;
		}
	
		public int CompareTo( PrefsString other )
		{
			return this.Value.CompareTo( other.Value );
		}
		
		public int CompareTo( object obj )
		{
			if ( obj is PrefsString )
			{
				return CompareTo( (PrefsString)obj );
			}
			
			// This instance ranks above any object that is not a PrefsString, null included.
			return 1;
		}
		
		public bool Equals( PrefsString other )
		{
			return this.Value == other.Value;
		}
		
		public override bool Equals( object obj )
		{
			return obj is PrefsString && Equals( (PrefsString)obj );
		}
		
		/// <summary>
		/// The hash follows the stored value, so it changes whenever the pref changes and is not
		/// stable as a dictionary key.
		/// </summary>
		public override int GetHashCode ()
		{
			return Value.GetHashCode ();
		}
		
		public override string ToString ()
		{
			return Value.ToString();
		}
		
		public string ToString ( IFormatProvider provider )
		{
			return Value.ToString( provider );
		}
		#endregion
	}
	
	/// <summary>
	/// 일반 아무 구조체를 저장하기 위한 구조체
	/// </summary>
	[Serializable] 
	public struct PrefsData<T>
	{		
		[SerializeField] private string				m_szKey;

		private T									m_currentValue;
		private bool								m_bInitialized;
		
		private EventEx.Type<T>						m_onChanged;	// 값이 변경될 때 호출되는 콜백
			
		public PrefsData( string newKey, T defaultValue )
		{
			m_szKey = newKey;
			m_currentValue = defaultValue;
			m_bInitialized = false;
		
			m_onChanged = default;
		}
		
		public T Value
		{
			get		
			{
				// Storage is read only on first access, so this copy does not see later changes
				// made to the key elsewhere.
				if ( m_bInitialized == false )
				{
					Load();
					m_bInitialized = true;
				}

				return m_currentValue;
			}
			set
			{
				// There is no change check here: every assignment saves and fires callbacks, even
				// when the value is equal.
				m_currentValue = value;
				Save();

				m_bInitialized = true;

				// 콜백 실행
				m_onChanged.Call( m_currentValue );
			}
		}
		
		public void Save()
		{			
			// Prefs에 값을 저장
			EncryptPrefs.SetString ( m_szKey, ToPrefsString( m_currentValue ) );
		}

		public void Load()
		{
			// An empty stored string keeps the current value, so the constructor's default
			// survives until something is saved.
			m_currentValue = ToPrefsValue( EncryptPrefs.GetString( m_szKey, string.Empty ), m_currentValue );
		}
		
		public void Subscribe( EventEx.On<T> onChanged, bool bCallbackNow = false )
		{
			m_onChanged.Add( onChanged );
			
			if ( bCallbackNow && onChanged != null )
			{
				onChanged( this.Value );
			}
		}
			
		public void Unsubscribe( EventEx.On<T> onChanged )
		{
			m_onChanged.Delete( onChanged );
		}
		
		#region Override
		public static implicit operator T( PrefsData<T> x )
		{
			return x.Value;
		}

		public override string ToString ()
		{
			return Value.ToString();
		}

		#endregion

		#region Serialize/Deserialize
		// default string converter
		static System.Runtime.Serialization.Formatters.Binary.BinaryFormatter s_bfDefault = null;
		static System.Runtime.Serialization.Formatters.Binary.BinaryFormatter defaultBinaryFormatter
		{
			get
			{
				// The formatter is created once per closed T, because statics in a generic struct
				// exist per type argument.
				if ( s_bfDefault == null )
				{
					s_bfDefault = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
					s_bfDefault.SurrogateSelector = CreateDefaultSurrogate();
				}
				
				return s_bfDefault;
			}
		}
		
		static System.Runtime.Serialization.SurrogateSelector CreateDefaultSurrogate ()
		{
			System.Runtime.Serialization.SurrogateSelector 	mySurrogateSelector = new	System.Runtime.Serialization.SurrogateSelector();
			
			// Vector3Extension
			mySurrogateSelector.AddVector3Surrogate();
			// Vector2Extension
			mySurrogateSelector.AddVector2Surrogate();

			return mySurrogateSelector;
		}
			
		static string	ToPrefsString ( T cloudValue )
		{
			// A null value is stored as an empty string, which Load later treats as keeping the
			// current value.
			if ( cloudValue == null )
			{
				return string.Empty;
			}

			System.Runtime.Serialization.Formatters.Binary.BinaryFormatter	bf = defaultBinaryFormatter;
			using ( System.IO.MemoryStream stream = new System.IO.MemoryStream() )
			{
				bf.Serialize ( stream, cloudValue );
				return System.Convert.ToBase64String ( stream.ToArray() );
			}
		}

		public static T	ToPrefsValue ( string cloudString, T defaultValue )
		{
			if ( string.IsNullOrEmpty( cloudString ) )
			{
				return defaultValue;
			}
			
			// FromBase64String runs before the guarded deserializer, so corrupt stored text throws
			// FormatException out of Load. A payload of the wrong type is logged and yields
			// defaultValue.
			return Serializer.DeSerialize<T>( System.Convert.FromBase64String( cloudString ), defaultBinaryFormatter, defaultValue );
		}
		#endregion
	}
}
