// Stand-in for DOTween (DG.Tweening; an asset-store library no registry serves): tweens that really
// move their value over the frames of the engine stand-in's loop (UnityEngine.StandIn.OnFrame, by
// Time.deltaTime), with the eases the game uses, sequences, and OnComplete when done.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public enum Ease { Linear, InOutSine, OutQuad, OutCubic, OutBack }

	public abstract class Tween
	{
		internal float duration;
		internal float elapsed;
		internal Ease ease;
		internal bool autoKill = true;
		internal bool active = true;
		internal bool complete;
		internal bool started;
		internal Sequence owner;
		internal Action onComplete;
		internal UnityEngine.Object target;

		internal Tween(float duration, Ease ease, UnityEngine.Object target)
		{
			this.duration = Mathf.Max(0f, duration);
			this.ease = ease;
			this.target = target;
			DOTween.Add(this);
		}

		/// <summary>Stops the tween where it is; with complete, it jumps to the end and calls OnComplete first.</summary>
		public void Kill(bool complete = false)
		{
			if (!active) return;
			if (complete && !this.complete) Goto(duration);
			active = false;
		}

		public bool IsComplete() { return complete; }

		// Moves to time t (seconds) and calls OnComplete when the end is reached.
		internal void Goto(float t)
		{
			if (!started) { started = true; Begin(); }
			elapsed = Mathf.Min(t, duration);
			Apply(duration > 0f ? DOTween.Evaluate(ease, elapsed / duration) : 1f);
			if (elapsed >= duration && !complete)
			{
				complete = true;
				if (autoKill && owner == null) active = false;
				onComplete?.Invoke();
			}
		}

		internal bool TargetGone() { return !ReferenceEquals(target, null) && target == null; }
		protected abstract void Begin();
		internal abstract void Apply(float easedPosition);
	}

	/// <summary>Tweens one value: the start is read when the tween first runs, then set each frame.</summary>
	public class Tweener : Tween
	{
		private readonly Func<Tweener, Action<float>> m_begin;
		private Action<float> m_apply;
		internal bool closePath;

		internal Tweener(UnityEngine.Object target, float duration, Func<Tweener, Action<float>> begin)
			: base(duration, DOTween.defaultEaseType, target) { m_begin = begin; }

		protected override void Begin() { m_apply = m_begin(this); }
		internal override void Apply(float p) { m_apply(p); }
	}

	/// <summary>Tweens placed on one timeline; its ease maps the timeline's time.</summary>
	public class Sequence : Tween
	{
		private readonly List<KeyValuePair<float, Tween>> m_items = new List<KeyValuePair<float, Tween>>();

		internal Sequence() : base(0f, Ease.Linear, null) { }

		/// <summary>Places t at the end of the timeline; the sequence runs it from then on.</summary>
		public Sequence Append(Tween t)
		{
			if (t == null) return this;
			t.owner = this;
			m_items.Add(new KeyValuePair<float, Tween>(duration, t));
			duration += t.duration;
			return this;
		}

		protected override void Begin() { }

		internal override void Apply(float p)
		{
			float time = p * duration;
			foreach (var item in m_items)
			{
				var t = item.Value;
				if (!t.active || t.TargetGone() || time < item.Key) continue;
				t.Goto(time - item.Key);
			}
		}
	}

	public static class DOTween
	{
		public static Ease defaultEaseType = Ease.OutQuad;
		private static readonly List<Tween> s_tweens = new List<Tween>();
		private static bool s_hooked;

		public static Sequence Sequence() { return new Sequence(); }

		public static void KillAll() { foreach (var t in s_tweens.ToArray()) t.Kill(); s_tweens.Clear(); }

		internal static void Add(Tween t)
		{
			if (!s_hooked) { s_hooked = true; StandIn.OnFrame += Update; }
			s_tweens.Add(t);
		}

		// One frame: every running top-level tween moves on by Time.deltaTime. A tween whose target
		// was destroyed is killed.
		private static void Update()
		{
			foreach (var t in s_tweens.ToArray())
			{
				if (!t.active || t.owner != null) continue;
				if (t.TargetGone()) { t.active = false; continue; }
				if (!t.complete) t.Goto(t.elapsed + Time.deltaTime);
			}
			s_tweens.RemoveAll(t => !t.active || (t.owner != null && !t.owner.active));
		}

		internal static float Evaluate(Ease ease, float x)
		{
			x = Mathf.Clamp01(x);
			switch (ease)
			{
				case Ease.InOutSine: return -(Mathf.Cos(Mathf.PI * x) - 1f) / 2f;
				case Ease.OutQuad: return 1f - (1f - x) * (1f - x);
				case Ease.OutCubic: return 1f - (1f - x) * (1f - x) * (1f - x);
				case Ease.OutBack:
					const float c1 = 1.70158f;
					float y = x - 1f;
					return 1f + (c1 + 1f) * y * y * y + c1 * y * y;
				default: return x;
			}
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
		public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween { t.autoKill = autoKillOnCompletion; return t; }
		public static T OnComplete<T>(this T t, Action action) where T : Tween { t.onComplete = action; return t; }
		/// <summary>Tweens play from the start; Play is kept for the callers' chains.</summary>
		public static T Play<T>(this T t) where T : Tween { return t; }
		/// <summary>For DOPath: closePath brings the path back to where it started.</summary>
		public static Tweener SetOptions(this Tweener t, bool closePath) { t.closePath = closePath; return t; }
	}

	public static class ShortcutExtensions
	{
		public static Tweener DOFillAmount(this UnityEngine.UI.Image target, float endValue, float duration)
		{
			return new Tweener(target, duration, tw =>
			{
				float start = target.fillAmount;
				return p => target.fillAmount = start + (endValue - start) * p;
			});
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return new Tweener(target, duration, tw =>
			{
				Vector3 start = target.localScale;
				return p => target.localScale = Vector3.LerpUnclamped(start, endValue, p);
			});
		}

		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
		{
			return new Tweener(target, duration, tw =>
			{
				Vector3 start = target.position;
				return p => target.position = Vector3.LerpUnclamped(start, endValue, p);
			});
		}

		public static Tweener DOFloat(this Material target, float endValue, string property, float duration)
		{
			return new Tweener(target, duration, tw =>
			{
				float start = target.GetFloat(property);
				return p => target.SetFloat(property, start + (endValue - start) * p);
			});
		}

		/// <summary>Moves to endValue while hopping numJumps times, each jumpPower high.</summary>
		public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration)
		{
			numJumps = Mathf.Max(1, numJumps);
			var hop = new Tweener(target, duration, tw =>
			{
				Vector3 start = target.position;
				return p =>
				{
					float f = p * numJumps % 1f;
					target.position = Vector3.LerpUnclamped(start, endValue, p) + Vector3.up * (jumpPower * 4f * f * (1f - f));
				};
			}).SetEase(Ease.Linear);
			return DOTween.Sequence().Append(hop);
		}

		/// <summary>Moves from the current position through the waypoints at an even speed.</summary>
		public static Tweener DOPath(this Transform target, Vector3[] path, float duration)
		{
			return new Tweener(target, duration, tw =>
			{
				var points = new List<Vector3> { target.position };
				points.AddRange(path);
				if (tw.closePath) points.Add(points[0]);
				var lengths = new float[points.Count];
				for (int i = 1; i < points.Count; i++) lengths[i] = lengths[i - 1] + Vector3.Distance(points[i - 1], points[i]);
				float total = lengths[lengths.Length - 1];
				return p =>
				{
					float d = p * total;
					int i = 1;
					while (i < points.Count - 1 && lengths[i] < d) i++;
					if (points.Count < 2 || total <= 0f) return;
					float seg = lengths[i] - lengths[i - 1];
					target.position = Vector3.LerpUnclamped(points[i - 1], points[i], seg > 0f ? (d - lengths[i - 1]) / seg : 1f);
				};
			});
		}
	}
}
