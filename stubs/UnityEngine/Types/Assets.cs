// Stand-in for UnityEngine's asset classes (the Unity engine is not available here): Shader, Material, Texture,
// Texture2D, Sprite, Font, Mesh, AudioClip, AnimationClip. No GPU: they hold the values they are given,
// and the art loaded by Resources is a blank placeholder made through the public parameterless constructors.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();

		public Shader() { }

		/// <summary>One shader object per name, so that comparing what Find returned works.</summary>
		public static Shader Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			lock (s_shaders)
			{
				Shader s;
				if (!s_shaders.TryGetValue(name, out s) || s == null) s_shaders[name] = s = new Shader { name = name };
				return s;
			}
		}
	}

	/// <summary>Keeps the properties set on it by name; a missing property reads as its default.</summary>
	public class Material : Object
	{
		readonly Dictionary<string, object> m_props = new Dictionary<string, object>();

		public Material() { }
		public Material(Shader shader) { this.shader = shader; }
		/// <summary>A copy of source (an empty material when there is none to copy, e.g. a renderer without one).</summary>
		public Material(Material source)
		{
			if (source == null) return;
			shader = source.shader;
			name = source.name;
			foreach (var kv in source.m_props) m_props[kv.Key] = kv.Value;
		}

		public Shader shader { get; set; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

		T Get<T>(string name, T def) { object v; return m_props.TryGetValue(name, out v) && v is T ? (T)v : def; }

		public void SetFloat(string name, float value) { m_props[name] = value; }
		public float GetFloat(string name) { return Get(name, 0f); }
		public void SetColor(string name, Color value) { m_props[name] = value; }
		public Color GetColor(string name) { return Get(name, default(Color)); }
		public void SetTexture(string name, Texture value) { m_props[name] = value; }
		public Texture GetTexture(string name) { return Get<Texture>(name, null); }
	}

	public class Texture : Object
	{
		public Texture() { }

		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D() { }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }

		/// <summary>A blank (transparent black) image of this size, as PNG bytes.</summary>
		public byte[] EncodeToPNG() { return Png.Blank(Math.Max(width, 1), Math.Max(height, 1)); }
	}

	public class Sprite : Object
	{
		public Sprite() { }

		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }

		/// <summary>pivot is given relative to the rect (0..1) and kept in pixels, as Unity reports it.</summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height) };
		}
	}

	public class Font : Object
	{
		public Font() { }
	}

	public class Mesh : Object
	{
		public Mesh() { }

		public Vector3[] vertices { get; set; } = new Vector3[0];
	}

	public class AudioClip : Object
	{
		public AudioClip() { }

		/// <summary>Seconds; a placeholder clip from Resources is silent and 0 long.</summary>
		public float length { get; set; }
	}

	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }

	public class AnimationClip : Object
	{
		public AnimationClip() { }

		/// <summary>Seconds; a placeholder clip from Resources is 0 long.</summary>
		public float length { get; set; }
		public WrapMode wrapMode { get; set; }
		public bool isLooping { get { return wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong; } }
	}

	/// <summary>Writes an uncompressed-content PNG: signature, IHDR, one zlib IDAT of zero rows, IEND.</summary>
	static class Png
	{
		static uint[] s_crcTable;

		public static byte[] Blank(int width, int height)
		{
			var raw = new byte[(width * 4 + 1) * height];
			byte[] idat;
			using (var ms = new MemoryStream())
			{
				using (var z = new ZLibStream(ms, CompressionLevel.Fastest, true)) z.Write(raw, 0, raw.Length);
				idat = ms.ToArray();
			}
			using (var png = new MemoryStream())
			{
				png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
				var ihdr = new byte[13];
				BigEndian(ihdr, 0, (uint)width);
				BigEndian(ihdr, 4, (uint)height);
				ihdr[8] = 8; ihdr[9] = 6; // 8 bits, RGBA
				Chunk(png, "IHDR", ihdr);
				Chunk(png, "IDAT", idat);
				Chunk(png, "IEND", new byte[0]);
				return png.ToArray();
			}
		}

		static void BigEndian(byte[] b, int at, uint v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }

		static void Chunk(Stream s, string type, byte[] data)
		{
			var head = new byte[8];
			BigEndian(head, 0, (uint)data.Length);
			for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
			s.Write(head, 0, 8);
			s.Write(data, 0, data.Length);
			uint crc = Crc(Crc(0xFFFFFFFFu, head, 4, 4), data, 0, data.Length) ^ 0xFFFFFFFFu;
			var tail = new byte[4];
			BigEndian(tail, 0, crc);
			s.Write(tail, 0, 4);
		}

		static uint Crc(uint crc, byte[] b, int at, int count)
		{
			if (s_crcTable == null)
			{
				var t = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					t[n] = c;
				}
				s_crcTable = t;
			}
			for (int i = at; i < at + count; i++) crc = s_crcTable[(crc ^ b[i]) & 0xFF] ^ (crc >> 8);
			return crc;
		}
	}
}
