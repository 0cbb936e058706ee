// Stand-in for UnityEngine's coroutine types (the Unity engine is not available here): Coroutine, the yield
// instructions and AsyncOperation. StandIn's frame loop resumes a coroutine when what it yielded is satisfied.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal IEnumerator m_routine;
		internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal object m_wait;
		internal int m_waitFrame, m_waitFixed;
		internal double m_until;
		internal bool m_done;
		internal List<Coroutine> m_waiters;
		internal Coroutine() { }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		float m_until = -1f;
		public float waitTime { get; set; }
		public WaitForSecondsRealtime(float time) { waitTime = time; }
		public override bool keepWaiting
		{
			get
			{
				// realtimeSinceStartup is simulated in this stub, so this wait counts simulated
				// unscaled time rather than wall-clock seconds as in Unity.
				if (m_until < 0f) m_until = Time.realtimeSinceStartup + waitTime;
				if (Time.realtimeSinceStartup < m_until) return true;
				m_until = -1f;
				return false;
			}
		}
		public override void Reset() { m_until = -1f; }
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> m_predicate;
		public WaitUntil(Func<bool> predicate) { m_predicate = predicate; }
		public override bool keepWaiting { get { return !m_predicate(); } }
	}

	public class AsyncOperation : YieldInstruction
	{
		bool m_isDone;
		Action<AsyncOperation> m_completed;
		public bool isDone { get { return m_isDone; } }
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
		public int priority { get; set; }
		public event Action<AsyncOperation> completed
		{
			add { if (m_isDone) value(this); else m_completed += value; }
			remove { m_completed -= value; }
		}
		internal void Complete()
		{
			if (m_isDone) return;
			progress = 1f;
			m_isDone = true;
			var c = m_completed; m_completed = null;
			if (c != null) try { c(this); } catch (Exception e) { Debug.LogException(e); }
		}
	}

	public class ResourceRequest : AsyncOperation
	{
		internal Object m_asset;
		public Object asset { get { return m_asset; } }
	}
}
