// Stand-in for UnityEngine's built-in components other than the core ones (the Unity engine is not available here):
// Camera, Canvas, renderers, TextMesh, AudioSource, Animation, Animator, ParticleSystem, colliders, Rigidbody, Physics.
// Nothing is drawn or heard and there is no physics scene. What plays (sound, animation, particles) is timed
// against Time, so isPlaying / IsAlive turn false when the clip or effect has run its length.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
}

namespace UnityEngine
{
	/// <summary>Projection with plain math: the camera looks along its transform's forward (+z), y up.</summary>
	public class Camera : Behaviour
	{
		public static Camera main
		{
			get
			{
				foreach (var c in FindObjectsOfType<Camera>())
					if (c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c;
				return null;
			}
		}

		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		/// <summary>
		/// Always the full screen size here, whereas Unity's pixelWidth and pixelHeight follow the
		/// camera's viewport rect.
		/// </summary>
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }
		public float aspect { get { return pixelWidth / (float)pixelHeight; } }

		// Half the view's height at distance z (in front of the camera).
		float HalfHeight(float z) { return orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z; }

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float h = HalfHeight(local.z), w = h * aspect;
			if (h == 0f) return new Vector3(0.5f, 0.5f, local.z);
			return new Vector3(local.x / w * 0.5f + 0.5f, local.y / h * 0.5f + 0.5f, local.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float h = HalfHeight(position.z), w = h * aspect;
			var local = new Vector3((position.x - 0.5f) * 2f * w, (position.y - 0.5f) * 2f * h, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z));
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			Vector3 dir = orthographic ? transform.rotation * Vector3.forward : near - transform.position;
			return new Ray(near, dir);
		}
	}

	public class Canvas : Behaviour
	{
		public Camera worldCamera { get; set; }
	}

	// Instantiate copies a component's fields except [NonSerialized] ones (the play state, which a copy starts without).
	public class Renderer : Component
	{
		Material[] m_materials = new Material[0];
		[NonSerialized] bool m_instanced;

		public bool enabled { get; set; } = true;
		public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;
		public bool receiveShadows { get; set; } = true;
		public int sortingLayerID { get; set; }
		public string sortingLayerName { get; set; } = "Default";

		public Material sharedMaterial
		{
			get { return m_materials.Length > 0 ? m_materials[0] : null; }
			set
			{
				var a = m_materials.Length > 0 ? (Material[])m_materials.Clone() : new Material[1];
				a[0] = value;
				m_materials = a;
			}
		}

		/// <summary>The renderer's own copies of its materials, made on first use as in Unity.</summary>
		public Material[] materials
		{
			get
			{
				if (!m_instanced)
				{
					var a = new Material[m_materials.Length];
					for (int i = 0; i < a.Length; i++)
						if (m_materials[i] != null) a[i] = new Material(m_materials[i]) { name = m_materials[i].name + " (Instance)" };
					m_materials = a;
					m_instanced = true;
				}
				return (Material[])m_materials.Clone();
			}
		}

		public Material material
		{
			get { var m = materials; return m.Length > 0 ? m[0] : null; }
			set { sharedMaterial = value; }
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }
	}

	public class TrailRenderer : Renderer
	{
		public float time { get; set; } = 5f;
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
		/// <summary>
		/// Empty here, since there are no trail points to drop; Unity removes the trail built so
		/// far.
		/// </summary>
		public void Clear() { }
	}

	[RequireComponent(typeof(MeshRenderer))]
	public class TextMesh : Component
	{
		public string text { get; set; } = "";
		public Color color { get; set; } = Color.white;
		public Font font { get; set; }
		public int fontSize { get; set; }
		public FontStyle fontStyle { get; set; }
		public TextAlignment alignment { get; set; }
		public TextAnchor anchor { get; set; }
		public float characterSize { get; set; } = 1f;
		public bool richText { get; set; } = true;
		public float tabSize { get; set; } = 4f;
		public float lineSpacing { get; set; } = 1f;
		public float offsetZ { get; set; }
	}

	/// <summary>Plays nothing aloud; a sound counts as playing for its clip's length (scaled by pitch) in unscaled time.</summary>
	public class AudioSource : Behaviour
	{
		[NonSerialized] bool m_playing, m_paused;
		[NonSerialized] float m_startTime, m_pausedAt;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;

		float Now { get { return Time.unscaledTime; } }
		float Elapsed { get { return Math.Max(0f, (m_paused ? m_pausedAt : Now) - m_startTime) * Math.Abs(pitch); } }

		public float time
		{
			get { return clip == null || clip.length <= 0f ? 0f : loop ? Elapsed % clip.length : Math.Min(Elapsed, clip.length); }
			set { m_startTime = (m_paused ? m_pausedAt : Now) - value / Math.Max(Math.Abs(pitch), 1e-6f); }
		}

		public bool isPlaying { get { return m_playing && !m_paused && clip != null && (loop || Elapsed < clip.length); } }

		public void Play() { PlayDelayed(0f); }
		public void PlayDelayed(float delay) { m_playing = true; m_paused = false; m_startTime = Now + delay; }
		/// <summary>
		/// Both overloads ignore their arguments and do nothing, so isPlaying and time are
		/// untouched. Unity plays the clip once on top of whatever this source is playing.
		/// </summary>
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
		public void Stop() { m_playing = false; m_paused = false; }
		public void Pause() { if (m_playing && !m_paused) { m_paused = true; m_pausedAt = Now; } }
		public void UnPause() { if (m_paused) { m_paused = false; m_startTime += Now - m_pausedAt; } }
	}

	/// <summary>A clip playing on an Animation; its time runs with Time.time, scaled by speed.</summary>
	[Serializable]
	public class AnimationState
	{
		[NonSerialized] float m_startTime;
		[NonSerialized] bool m_enabled;

		internal AnimationState(AnimationClip clip, string name) { this.clip = clip; this.name = name; wrapMode = clip != null ? clip.wrapMode : WrapMode.Default; }

		public AnimationClip clip { get; private set; }
		public string name { get; set; }
		public float speed { get; set; } = 1f;
		public float weight { get; set; } = 1f;
		public WrapMode wrapMode { get; set; }
		public float length { get { return clip != null ? clip.length : 0f; } }
		bool Loops { get { return wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong || wrapMode == WrapMode.ClampForever; } }

		public bool enabled
		{
			get { return m_enabled && (Loops || time < length); }
			set { if (value && !m_enabled) m_startTime = Time.time; m_enabled = value; }
		}

		public float time
		{
			get { return m_enabled ? (Time.time - m_startTime) * speed : 0f; }
			set { m_startTime = Time.time - (speed != 0f ? value / speed : 0f); }
		}

		public float normalizedTime { get { return length > 0f ? time / length : 0f; } set { time = value * length; } }

		internal void Rewind() { m_startTime = Time.time; }
	}

	public class Animation : Behaviour, IEnumerable
	{
		List<AnimationState> m_states = new List<AnimationState>();

		public AnimationClip clip { get; set; }

		public AnimationState this[string name] { get { return m_states.Find(s => s.name == name); } }

		public void AddClip(AnimationClip clip, string newName)
		{
			RemoveClip(newName);
			m_states.Add(new AnimationState(clip, newName));
			if (this.clip == null) this.clip = clip;
		}

		public void RemoveClip(string clipName) { m_states.RemoveAll(s => s.name == clipName); }
		public AnimationClip GetClip(string name) { var s = this[name]; return s != null ? s.clip : null; }

		public bool isPlaying { get { return m_states.Exists(s => s.enabled); } }
		public bool IsPlaying(string name) { var s = this[name]; return s != null && s.enabled; }

		public bool Play() { return clip != null && Play(clip.name); }

		/// <summary>Starts the named clip from its beginning and stops the others; false if there is no such clip.</summary>
		public bool Play(string animation)
		{
			var state = this[animation];
			if (state == null && clip != null && clip.name == animation) AddClip(clip, animation);
			state = this[animation];
			if (state == null) return false;
			foreach (var s in m_states) if (s != state) s.enabled = false;
			state.enabled = true;
			state.Rewind();
			return true;
		}

		/// <summary>
		/// Both overloads switch at once through Play and ignore fadeLength, whereas Unity blends
		/// the named clip in over the fade time.
		/// </summary>
		public void CrossFade(string animation) { Play(animation); }
		public void CrossFade(string animation, float fadeLength) { Play(animation); }
		public void Stop() { foreach (var s in m_states) s.enabled = false; }
		public void Stop(string name) { var s = this[name]; if (s != null) s.enabled = false; }
		/// <summary>
		/// Empty here, whereas Unity applies the current state of every enabled animation to the
		/// object at once.
		/// </summary>
		public void Sample() { }

		public IEnumerator GetEnumerator() { return m_states.ToArray().GetEnumerator(); }
	}

	/// <summary>Keeps its parameters; there is no state machine to drive.</summary>
	public class Animator : Behaviour
	{
		readonly Dictionary<int, object> m_params = new Dictionary<int, object>();

		public float speed { get; set; } = 1f;

		/// <summary>A stable hash of the name (FNV-1a).</summary>
		public static int StringToHash(string name)
		{
			unchecked
			{
				uint h = 2166136261;
				foreach (char c in name ?? "") { h ^= c; h *= 16777619; }
				return (int)h;
			}
		}

		/// <summary>
		/// The value is only stored and nothing reacts to it, unlike Unity, where the controller's
		/// transitions read it.
		/// </summary>
		public void SetBool(int id, bool value) { m_params[id] = value; }
	}

	public enum ParticleSystemScalingMode { Hierarchy = 0, Local = 1, Shape = 2 }

	public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }

	public struct MinMaxCurve
	{
		public ParticleSystemCurveMode mode;
		public float constantMin, constantMax;

		public MinMaxCurve(float constant) { mode = ParticleSystemCurveMode.Constant; constantMin = constantMax = constant; }
		public MinMaxCurve(float min, float max) { mode = ParticleSystemCurveMode.TwoConstants; constantMin = min; constantMax = max; }

		public float constant { get { return constantMax; } set { constantMin = constantMax = value; } }

		public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
	}

	/// <summary>
	/// No particles are drawn. A played system emits for its duration (or until stopped when looping), and stays
	/// alive until the last particle's lifetime has run out, timed with Time.time.
	/// </summary>
	public class ParticleSystem : Component
	{
		[NonSerialized] bool m_playing, m_cleared, m_everPlayed;
		[NonSerialized] float m_playTime, m_stopTime;

		float m_duration = 5f;
		bool m_loop = true;
		MinMaxCurve m_startLifetime = 5f, m_startSpeed = 5f, m_startSize = 1f, m_gravityModifier = 0f;
		ParticleSystemScalingMode m_scalingMode = ParticleSystemScalingMode.Local;

		public struct MainModule
		{
			readonly ParticleSystem m_ps;
			internal MainModule(ParticleSystem ps) { m_ps = ps; }

			public float duration { get { return m_ps.m_duration; } set { m_ps.m_duration = value; } }
			public bool loop { get { return m_ps.m_loop; } set { m_ps.m_loop = value; } }
			public MinMaxCurve startLifetime { get { return m_ps.m_startLifetime; } set { m_ps.m_startLifetime = value; } }
			public MinMaxCurve startSize { get { return m_ps.m_startSize; } set { m_ps.m_startSize = value; } }
			public float startSizeMultiplier { get { return m_ps.m_startSize.constantMax; } set { m_ps.m_startSize = Scaled(m_ps.m_startSize, value); } }
			public float startSpeedMultiplier { get { return m_ps.m_startSpeed.constantMax; } set { m_ps.m_startSpeed = Scaled(m_ps.m_startSpeed, value); } }
			public float gravityModifierMultiplier { get { return m_ps.m_gravityModifier.constantMax; } set { m_ps.m_gravityModifier = Scaled(m_ps.m_gravityModifier, value); } }
			public ParticleSystemScalingMode scalingMode { get { return m_ps.m_scalingMode; } set { m_ps.m_scalingMode = value; } }

			// Sets the curve's largest value to v, keeping the ratio of its two ends.
			static MinMaxCurve Scaled(MinMaxCurve c, float v)
			{
				c.constantMin = c.constantMax != 0f ? c.constantMin * (v / c.constantMax) : v;
				c.constantMax = v;
				return c;
			}
		}

		public MainModule main { get { return new MainModule(this); } }

		bool isEmitting { get { return m_playing && (m_loop || Time.time - m_playTime < m_duration); } }
		public bool isPlaying { get { return m_playing && IsAliveSelf(); } }

		// Alive while emitting, then until the last particle's lifetime has run out after the emission ended.
		bool IsAliveSelf()
		{
			if (isEmitting) return true;
			if (m_cleared || !m_everPlayed) return false;
			float end = m_playing ? m_playTime + m_duration : m_stopTime;
			return Time.time - end < m_startLifetime.constantMax;
		}

		IEnumerable<ParticleSystem> Systems(bool withChildren)
		{
			return withChildren ? (IEnumerable<ParticleSystem>)GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
		}

		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			foreach (var ps in Systems(withChildren))
				if (!ps.isEmitting) { ps.m_playing = ps.m_everPlayed = true; ps.m_cleared = false; ps.m_playTime = Time.time; }
		}

		public void Stop() { Stop(true); }
		public void Stop(bool withChildren)
		{
			foreach (var ps in Systems(withChildren))
				if (ps.m_playing) { ps.m_stopTime = ps.isEmitting ? Time.time : ps.m_playTime + ps.m_duration; ps.m_playing = false; }
		}

		public void Clear() { Clear(true); }
		public void Clear(bool withChildren) { foreach (var ps in Systems(withChildren)) ps.m_cleared = true; }

		public bool IsAlive() { return IsAlive(true); }
		public bool IsAlive(bool withChildren)
		{
			foreach (var ps in Systems(withChildren)) if (ps.IsAliveSelf()) return true;
			return false;
		}
	}

	/// <summary>A collider's shape, used only for its bounds (there is no physics scene).</summary>
	public abstract class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }

		internal abstract void LocalBounds(out Vector3 min, out Vector3 max);

		/// <summary>The point of the world-space box around the collider that is nearest to position.</summary>
		public Vector3 ClosestPointOnBounds(Vector3 position)
		{
			Vector3 lmin, lmax;
			LocalBounds(out lmin, out lmax);
			Transform t = transform;
			Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
			for (int i = 0; i < 8; i++)
			{
				var corner = new Vector3((i & 1) == 0 ? lmin.x : lmax.x, (i & 2) == 0 ? lmin.y : lmax.y, (i & 4) == 0 ? lmin.z : lmax.z);
				Vector3 w = t.TransformPoint(corner);
				min = new Vector3(Math.Min(min.x, w.x), Math.Min(min.y, w.y), Math.Min(min.z, w.z));
				max = new Vector3(Math.Max(max.x, w.x), Math.Max(max.y, w.y), Math.Max(max.z, w.z));
			}
			return new Vector3(Mathf.Clamp(position.x, min.x, max.x), Mathf.Clamp(position.y, min.y, max.y), Mathf.Clamp(position.z, min.z, max.z));
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		internal override void LocalBounds(out Vector3 min, out Vector3 max) { min = center - size * 0.5f; max = center + size * 0.5f; }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		internal override void LocalBounds(out Vector3 min, out Vector3 max) { min = center - Vector3.one * radius; max = center + Vector3.one * radius; }
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		/// <summary>The axis of the height: 0 x, 1 y, 2 z.</summary>
		public int direction { get; set; } = 1;

		internal override void LocalBounds(out Vector3 min, out Vector3 max)
		{
			Vector3 half = Vector3.one * radius;
			half[direction] = Math.Max(height * 0.5f, radius);
			min = center - half; max = center + half;
		}
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }

		internal override void LocalBounds(out Vector3 min, out Vector3 max)
		{
			min = max = Vector3.zero;
			var v = sharedMesh != null ? sharedMesh.vertices : null;
			if (v == null || v.Length == 0) return;
			min = max = v[0];
			foreach (var p in v)
			{
				min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
				max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
			}
		}
	}

	public class PolygonCollider2D : Behaviour
	{
		public Vector2[] points { get; set; } = new Vector2[0];
		public bool isTrigger { get; set; }
	}

	public class Rigidbody : Component
	{
		/// <summary>
		/// Only stored: nothing moves the transform by it, whereas Unity's physics step does.
		/// </summary>
		public Vector3 velocity { get; set; }
	}

	public class Collision
	{
		public Collider collider { get; set; }
		public Rigidbody rigidbody { get; set; }
		public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	/// <summary>There is no physics scene: a ray hits nothing.</summary>
	public static class Physics
	{
		/// <summary>
		/// All four overloads ignore their arguments and return false with a default hit, whereas
		/// Unity tests the ray against the scene's colliders.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { hitInfo = default(RaycastHit); return false; }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { hitInfo = default(RaycastHit); return false; }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) { hitInfo = default(RaycastHit); return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) { hitInfo = default(RaycastHit); return false; }
	}
}
