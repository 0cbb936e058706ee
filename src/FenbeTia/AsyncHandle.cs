using UnityEngine;
using System.Collections.Generic;
using System.Collections;

namespace FenbeTia
{
	// 비동기 처리 핸들러. 처리 종료 여부를 체크하고 대기할 수 있다.
	public class AsyncHandle
	{
		public bool Completed { get; protected set; }

		/// <summary>
		/// Returns itself for chaining; nothing here sets Completed back to false.
		/// </summary>
		public AsyncHandle Complete()
		{
			this.Completed = true;
			return this;
		}

		/// <summary>
		/// 대기
		/// </summary>
		/// <example>
		///     앞부분에 StartCoroutine(handle.Wait()) 를 추가하면 다음 라인은 Completed=true 상태를 보장할 수 있다.
		/// </example>
		public IEnumerator Wait()
		{
			// Checks once per frame and never ends if Complete is not called.
			while (this.Completed == false)
			{
				yield return null;
			}
		}
	}
}
