// Stand-in for UnityEngine's Resources, TextAsset and JsonUtility (the Unity engine is not available here).
// Resources reads StandIn.ResourcesPath: a file there (any extension) is a TextAsset; art types are blank placeholders
// where a file or folder of that name stands; GameObject prefabs come from StandIn.RegisterPrefab; null where nothing stands.
// JsonUtility hands on to Newtonsoft.Json, with Unity's rule: public fields and [SerializeField] private fields.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		byte[] m_bytes;
		public TextAsset() : this("") { }
		public TextAsset(string text) { m_bytes = System.Text.Encoding.UTF8.GetBytes(text); }
		internal TextAsset(byte[] bytes) { m_bytes = bytes; }
		public byte[] bytes { get { return m_bytes; } }
		public string text
		{
			get
			{
				int bom = m_bytes.Length >= 3 && m_bytes[0] == 0xEF && m_bytes[1] == 0xBB && m_bytes[2] == 0xBF ? 3 : 0;
				return System.Text.Encoding.UTF8.GetString(m_bytes, bom, m_bytes.Length - bom);
			}
		}
		public override string ToString() { return text; }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			Type type = systemTypeInstance ?? typeof(Object);
			path = path.Replace('\\', '/').Trim('/');
			string key = type.FullName + "|" + path.ToLowerInvariant();
			Object o;
			if (s_cache.TryGetValue(key, out o) && o) return o;
			o = LoadNew(path, type);
			if (o != null) s_cache[key] = o;
			return o;
		}

		static Object LoadNew(string path, Type type)
		{
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || type == typeof(Object))
			{
				GameObject prefab = StandIn.LoadPrefab(path);
				if (prefab != null) return type == typeof(GameObject) || type == typeof(Object) ? prefab : prefab.GetComponent(type);
				if (type != typeof(Object)) return null;
			}
			string file, dir;
			Locate(path, out file, out dir);
			if (file == null && dir == null) return null;
			Object asset;
			if (type == typeof(TextAsset) || type == typeof(Object))
			{
				if (file == null) return null;
				asset = new TextAsset(File.ReadAllBytes(file));
			}
			else if (typeof(ScriptableObject).IsAssignableFrom(type))
			{
				asset = ScriptableObject.CreateInstance(type);
				if (file != null && file.EndsWith(".json", StringComparison.OrdinalIgnoreCase))
					JsonUtility.FromJsonOverwrite(File.ReadAllText(file), asset);
			}
			else if (type.IsAbstract || !typeof(Object).IsAssignableFrom(type)) return null;
			else asset = (Object)Activator.CreateInstance(type, true);
			asset.name = file != null ? Path.GetFileNameWithoutExtension(file) : Path.GetFileName(dir);
			return asset;
		}

		// finds "a/b/name.*" (or a folder "a/b/name") under ResourcesPath, ignoring case like Unity
		static void Locate(string path, out string file, out string dir)
		{
			file = null; dir = null;
			string cur = StandIn.ResourcesPath;
			if (!Directory.Exists(cur)) return;
			string[] parts = path.Split('/');
			for (int i = 0; i < parts.Length; i++)
			{
				bool last = i == parts.Length - 1;
				string next = null;
				foreach (string d in Directory.GetDirectories(cur))
					if (string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase)) { next = d; break; }
				if (last)
				{
					foreach (string f in Directory.GetFiles(cur))
						if (!f.EndsWith(".meta") && (string.Equals(Path.GetFileNameWithoutExtension(f), parts[i], StringComparison.OrdinalIgnoreCase)
							|| string.Equals(Path.GetFileName(f), parts[i], StringComparison.OrdinalIgnoreCase))) { file = f; break; }
					dir = next;
					return;
				}
				if (next == null) return;
				cur = next;
			}
		}

		public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
		public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
		/// <summary>
		/// The load runs before this returns, so the request is already done; in Unity a
		/// ResourceRequest finishes over later frames.
		/// </summary>
		public static ResourceRequest LoadAsync(string path, Type type)
		{
			var req = new ResourceRequest();
			req.m_asset = Load(path, type);
			req.Complete();
			return req;
		}

		/// <summary>
		/// Does nothing and leaves the asset in the load cache, so a later Load returns the same
		/// object; Unity unloads the asset from memory.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload) { }
		public static AsyncOperation UnloadUnusedAssets()
		{
			var op = new AsyncOperation();
			op.Complete();
			return op;
		}
		internal static void ClearCache() { s_cache.Clear(); }
	}

	public static class JsonUtility
	{
		static readonly JsonSerializerSettings s_settings = new JsonSerializerSettings
		{
			ContractResolver = new UnityFieldsResolver(),
			ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
		};

		public static string ToJson(object obj) { return ToJson(obj, false); }
		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null) return "";
			return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, s_settings);
		}
		public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json)) return null;
			return JsonConvert.DeserializeObject(json, type, s_settings);
		}
		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			if (!string.IsNullOrEmpty(json)) JsonConvert.PopulateObject(json, objectToOverwrite, s_settings);
		}

		static readonly ObjectReferenceConverter s_reference = new ObjectReferenceConverter();

		class UnityFieldsResolver : DefaultContractResolver
		{
			/// <summary>
			/// Dictionary fields pass this filter, and Newtonsoft writes and reads them, whereas
			/// Unity's JsonUtility skips dictionaries.
			/// </summary>
			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				var list = new List<MemberInfo>();
				for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), true))) list.Add(f);
				return list;
			}
			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty p = base.CreateProperty(member, memberSerialization);
				p.Readable = true;
				p.Writable = true;
				Type t = p.PropertyType;
				Type item = t.IsArray ? t.GetElementType() : t.IsGenericType ? t.GetGenericArguments()[0] : null;
				if (typeof(Object).IsAssignableFrom(t)) p.Converter = s_reference;
				else if (item != null && typeof(Object).IsAssignableFrom(item)) p.ItemConverter = s_reference;
				return p;
			}
		}

		// a reference to an engine object is written as its instance id and not read back, as Unity does
		class ObjectReferenceConverter : JsonConverter
		{
			public override bool CanConvert(Type t) { return typeof(Object).IsAssignableFrom(t); }
			public override bool CanWrite { get { return true; } }
			public override void WriteJson(JsonWriter w, object value, JsonSerializer s)
			{
				w.WriteStartObject(); w.WritePropertyName("instanceID"); w.WriteValue(((Object)value).GetInstanceID()); w.WriteEndObject();
			}
			public override object ReadJson(JsonReader r, Type t, object existing, JsonSerializer s)
			{
				r.Skip();
				return existing;
			}
		}
	}
}
