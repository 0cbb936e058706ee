/*
 * Collects AsyncHandles and reports group progress and completion from their flags; Wait yields
 * once per frame until all are done.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

namespace FenbeTia
{
	// AsyncHandle들의 Group.
	// 하위의 모든 핸들 체크후 로딩종료 플래그를 합니다.

	public class AsyncGroupHandle
	{
		private readonly List<AsyncHandle> _waitingHandles = new List<AsyncHandle>();

		public List<AsyncHandle> WaitingHandles => _waitingHandles;

		public float Progress
		{
			get
			{
				// Fraction of completed handles, e.g. 3 of 4 gives 0.75; an empty group reports 1.
				return _waitingHandles.Any() ? (float)_waitingHandles.Count(h => h.Completed) / _waitingHandles.Count : 1.0f;
			}
		}

		/// <summary>
		/// An empty list counts as completed.
		/// </summary>
		public bool Completed => _waitingHandles.All(h => h.Completed);

		public void Add(AsyncHandle handle)
		{
			if (handle == null)
			{
				return;
			}

			_waitingHandles.Add(handle);
		}

		public void AddRange(IList<AsyncHandle> handles)
		{
			if (handles == null)
			{
				return;
			}

			_waitingHandles.AddRange(handles);
		}

		public void Add(AsyncGroupHandle groupHandle)
		{
			if (groupHandle == null)
			{
				return;
			}

			// Copies the other group's handles as they stand now; handles added to that group
			// later are not seen here.
			_waitingHandles.AddRange(groupHandle.WaitingHandles);
		}

		public IEnumerator Wait()
		{
			while (this.Completed == false)
			{
				yield return null;
			}
		}
	}
}
