/*
 * Vector3 helpers that return a new vector with one component replaced or offset, and that wrap
 * each Euler angle into -180..180 through the float MakeMinAngle. They also build BinaryFormatter
 * instances with a surrogate that stores x, y and z by name.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

namespace ObvaTro
{
	public static class Vector3Extensions
	{
		/// <summary>
		/// Vector3 is passed by value, so source is left unchanged and the returned vector must be
		/// used.
		/// </summary>
		public static Vector3 NewSetX(this Vector3 source, float fValue)
		{
			return new Vector3(fValue, source.y, source.z);
		}

		public static Vector3 NewSetY(this Vector3 source, float fValue)
		{
			return new Vector3(source.x, fValue, source.z);
		}

		public static Vector3 NewSetZ(this Vector3 source, float fValue)
		{
			return new Vector3(source.x, source.y, fValue);
		}

		public static Vector3 NewAddX(this Vector3 source, float fValue)
		{
			return new Vector3(source.x + fValue, source.y, source.z);
		}

		public static Vector3 NewAddY(this Vector3 source, float fValue)
		{
			return new Vector3(source.x, source.y + fValue, source.z);
		}

		public static Vector3 NewAddZ(this Vector3 source, float fValue)
		{
			return new Vector3(source.x, source.y, source.z + fValue);
		}

        /// <summary>
        /// Each component is wrapped on its own, so (270, -270, 540) becomes (-90, 90, 180).
        /// </summary>
        public static Vector3 MakeMinAngle(this Vector3 source)
        {
            return new Vector3(
                source.x.MakeMinAngle(),
                source.y.MakeMinAngle(),
                source.z.MakeMinAngle()
            );
        }

		/// <summary>
		/// The selector holds only the Vector3 surrogate; to serialize Vector2 as well, call
		/// AddVector2Surrogate on the same selector.
		/// </summary>
		public static BinaryFormatter CreateBinaryFormatter()
		{
			SurrogateSelector ss = new SurrogateSelector();
			AddVector3Surrogate(ss);

			return new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter()
			{
				SurrogateSelector = ss
			};
		}

		public static void AddVector3Surrogate(this SurrogateSelector ss)
		{
			if (ss == null) { return; }

			var codecVector3 = new Vector3SerializationSurrogate();
			// Registered for all streaming contexts; a null selector is ignored.
			ss.AddSurrogate(typeof(Vector3), new StreamingContext(StreamingContextStates.All), codecVector3);
		}
	}

	sealed class Vector3SerializationSurrogate : ISerializationSurrogate
	{
		public Vector3SerializationSurrogate() { }

		public void GetObjectData(System.Object obj, SerializationInfo info, StreamingContext context)
		{
			Vector3 vec = (Vector3)obj;
			info.AddValue("x", vec.x);
			info.AddValue("y", vec.y);
			info.AddValue("z", vec.z);
		}

		public System.Object SetObjectData(System.Object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
		{
			// The unboxed copy is filled and then reboxed, because changing a struct copy leaves
			// the original boxed obj as it was.
			Vector3 vec = (Vector3)obj;
			vec.x = (float)info.GetValue("x", typeof(float));
			vec.y = (float)info.GetValue("y", typeof(float));
			vec.z = (float)info.GetValue("z", typeof(float));
			obj = vec;

			return obj;
		}
	}
}
