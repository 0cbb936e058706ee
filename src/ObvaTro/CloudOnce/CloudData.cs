/*
 * Persists one serializable T under a string key by turning it into a Base64 string with a shared
 * BinaryFormatter that has Vector3 and Vector2 surrogates, then writing it to and reading it from
 * EncryptPrefs. Both the cloud and the local save/load hooks go through those same prefs, so
 * pushing or pulling cloud data here acts exactly like pushing or pulling local data.
 */
using UnityEngine;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace ObvaTro.CloudOnce
{
	[System.Serializable]
    public class CloudData<T> : CloudValue<T>
    {
		/// <summary>
		/// Created lazily by defaultBinaryFormatter and then shared by every serialization for this
		/// T.
		/// </summary>
		private static BinaryFormatter s_bfDefault = null;

		private static BinaryFormatter defaultBinaryFormatter {
			get {
				if (s_bfDefault == null)
				{
					s_bfDefault = new BinaryFormatter();
					s_bfDefault.SurrogateSelector = CreateDefaultSurrogate();
				}
				return s_bfDefault;
			}
		}

		PersistenceType m_ePersistenceType;
		/// <summary>
		/// Field initializers run before the base constructor, so an Initialize call made from it
		/// is not overwritten by these defaults.
		/// </summary>
		string m_key = string.Empty;

		T m_defaultValue = default(T);
		[SerializeField]
		T m_localValue = default(T);

		//=============================================
		// public
		//=============================================
		public CloudData(string key, PersistenceType type = PersistenceType.Latest, T newValue = default, T defaultValue = default) : base(key, type, newValue, defaultValue)
		{
			// If the base constructor deferred Initialize, the value is seeded with the default so
			// reads work before ReqInitialize runs.
			if (isInitialized == false)
			{
				value = defaultValue;
			}
		}

		//=============================================
		// static func
		//=============================================
		private static SurrogateSelector CreateDefaultSurrogate()
		{
			SurrogateSelector surrogateSelector = new SurrogateSelector();

			surrogateSelector.AddVector3Surrogate();
			surrogateSelector.AddVector2Surrogate();

			return surrogateSelector;
		}

		public static string ToCloudString(T cloudValue)
		{
			// A null value is stored as an empty string, which ToCloudValue maps back to its
			// default.
			if (cloudValue == null)
			{
				return string.Empty;
			}
			
			BinaryFormatter bf = defaultBinaryFormatter;
			
			using (MemoryStream stream = new MemoryStream())
			{
				bf.Serialize(stream, cloudValue);
				
				return System.Convert.ToBase64String(stream.ToArray());
			}
		}
		
		public static T ToCloudValue(string cloudString, T defaultValue)
		{
			if (string.IsNullOrEmpty(cloudString) == true)
			{
				return defaultValue;
			}

			return Serializer.DeSerialize<T>(System.Convert.FromBase64String(cloudString), defaultBinaryFormatter, defaultValue);
		}
		
		//=============================================
		// property
		//=============================================
		public override string key {
			get {
				return m_key;
			}
		}
		
		public override T value {
			get {
				return m_localValue;
			}
			set {
				m_localValue = value;
			}
		}

		public T defaultValue {
			get {
				return m_defaultValue;
			}
		}

		//=============================================
		// main
		//=============================================
		public override void Initialize(string key, PersistenceType type, T value, T defaultValue)
		{
			m_key = key;
			m_ePersistenceType = type;
			m_defaultValue = defaultValue;
			m_localValue = value;
		}
		
		protected override void CommitCloud()
		{
			PushLocal();
		}
		
		protected override void PullCloud()
		{
			PullLocal();
		}
		
		protected override void PushLocal()
		{
			EncryptPrefs.SetString(m_key, ToCloudString(value));
		}
		
		protected override void PullLocal()
		{
			// The fallback passed to GetString is the serialized default, so a missing key
			// deserializes to the default value.
			value = ToCloudValue(EncryptPrefs.GetString(m_key, ToCloudString(m_defaultValue)), defaultValue);
		}
	}
}
