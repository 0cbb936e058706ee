/*
 * Builds BinaryFormatter instances that serialize Vector2 through a surrogate storing its x and y
 * floats by name. AddVector2Surrogate can also register the surrogate on an existing selector, so
 * it can be combined with the Vector3 one.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

namespace ObvaTro
{
	public static class Vector2Extensions
	{
		public static BinaryFormatter CreateBinaryFormatter()
		{
			SurrogateSelector ss = new SurrogateSelector();
			AddVector2Surrogate(ss);

			return new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter()
			{
				SurrogateSelector = ss
			};
		}

		public static void AddVector2Surrogate(this SurrogateSelector ss)
		{
			if (ss == null) { return; }

			var codecVector2 = new Vector2SerializationSurrogate();
			// Registered for all streaming contexts; a null selector is ignored.
			ss.AddSurrogate(typeof(Vector2), new StreamingContext(StreamingContextStates.All), codecVector2);
		}
	}

	sealed class Vector2SerializationSurrogate : ISerializationSurrogate
	{
		public Vector2SerializationSurrogate() { }

		public void GetObjectData(System.Object obj, SerializationInfo info, StreamingContext context)
		{
			Vector2 vec = (Vector2)obj;
			info.AddValue("x", vec.x);
			info.AddValue("y", vec.y);
		}

		public System.Object SetObjectData(System.Object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
		{
			Vector2 vec = (Vector2)obj;
			vec.x = (float)info.GetValue("x", typeof(float));
			vec.y = (float)info.GetValue("y", typeof(float));
			// Vector2 is a struct, so the edited copy must be boxed again and returned; assigning
			// to vec alone would not change obj.
			obj = vec;

			return obj;
		}
	}
}
