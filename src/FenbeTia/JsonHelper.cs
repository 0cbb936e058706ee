using System;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using ObvaTro;
using UnityEngine;

namespace FenbeTia
{
    /// <summary>
    /// Newtonsoft.Json with the game's settings. A table row fills its private fields and its
    /// non-public setters (Id, Type) from the member names. A member typed as a base class
    /// (BehaviourDescription[], CrowdControlDescription, CameraMotionDescription) reads the subclass
    /// that "$type" names: the full or the short name of a type of this assembly, any assembly part
    /// (Unity's "Assembly-CSharp") ignored.
    /// </summary>
    public static class JsonHelper
    {
        private static readonly DefaultContractResolver s_resolver = new DefaultContractResolver
        {
            DefaultMembersSearchFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic
        };

        /// <summary>
        /// A new object on each call, so a caller may add its own converters.
        /// </summary>
        public static JsonSerializerSettings SerializerSettings { get { return CreateSettings(); } }
        public static JsonSerializerSettings DeserializerSettings { get { return CreateSettings(); } }

        public static T DeserializeObject<T>(string json)
        {
            return DeserializeObject<T>(json, null);
        }

        /// <summary>
        /// Null settings mean DeserializerSettings. Text that does not parse is logged and gives
        /// default(T), which the table loaders report as "parsing failed".
        /// </summary>
        public static T DeserializeObject<T>(string json, JsonSerializerSettings settings)
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(json, settings ?? DeserializerSettings);
            }
            catch (Exception e)
            {
                DebugEmpty.LogErrorFormat("JsonHelper.DeserializeObject<{0}>() is failed - {1}", typeof(T).Name, e.Message);
                return default(T);
            }
        }

        private static JsonSerializerSettings CreateSettings()
        {
            return new JsonSerializerSettings
            {
                ContractResolver = s_resolver,
                TypeNameHandling = TypeNameHandling.Auto,
                DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, // a member left out reads its [DefaultValue]
                SerializationBinder = new GameTypeBinder()
            };
        }

        /// <summary>
        /// Resolves "$type" only among this assembly's types; an unknown name fails the parse.
        /// </summary>
        private class GameTypeBinder : ISerializationBinder
        {
            public Type BindToType(string assemblyName, string typeName)
            {
                Assembly assembly = typeof(JsonHelper).Assembly;
                Type type = assembly.GetType(typeName) ?? assembly.GetType("FenbeTia." + typeName);
                if (type == null)
                    throw new JsonSerializationException("Unknown $type '" + typeName + "'");
                return type;
            }

            public void BindToName(Type serializedType, out string assemblyName, out string typeName)
            {
                assemblyName = null;
                typeName = serializedType.FullName;
            }
        }
    }

    /// <summary>
    /// Reads and writes a Vector3 as {"x":..,"y":..,"z":..}; a missing axis is 0.
    /// </summary>
    public class Vector3JsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(Vector3);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            Vector3 v = new Vector3();
            reader.Read();
            while (reader.TokenType == JsonToken.PropertyName)
            {
                string name = (string)reader.Value;
                float value = (float)reader.ReadAsDouble().GetValueOrDefault();
                if (name == "x") v.x = value;
                else if (name == "y") v.y = value;
                else if (name == "z") v.z = value;
                reader.Read();
            }
            return v;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            Vector3 v = (Vector3)value;
            writer.WriteStartObject();
            writer.WritePropertyName("x");
            writer.WriteValue(v.x);
            writer.WritePropertyName("y");
            writer.WriteValue(v.y);
            writer.WritePropertyName("z");
            writer.WriteValue(v.z);
            writer.WriteEndObject();
        }
    }
}
