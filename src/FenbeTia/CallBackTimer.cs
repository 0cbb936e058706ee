/*
 * Runs a scaled-time ActiveTimer and, in Update, invokes the stored callback with this transform
 * once the timer stops being active.
 */
using System;
using UnityEngine;

namespace FenbeTia
{
	// 타이머 종료 후 콜백을 받는 컴포넌트

	public class CallBackTimer : MonoBehaviour
	{
		private ActiveTimer _delayTimer;
		private Action<Transform> _onCompleted;

		private void Update()
		{
			if (_delayTimer != null && _delayTimer.Active == false)
			{
				// Cleared before the callback, so the callback fires once and may call StartTimer
				// again.
				_delayTimer = null;

				if (_onCompleted != null)
				{
					_onCompleted(this.transform);
				}
			}
		}

		public void StartTimer(float delaySeconds, Action<Transform> onCompleted)
		{
			_delayTimer = new ActiveTimer(TimerUpdateType.Update);
			_delayTimer.Start(delaySeconds);

			_onCompleted = onCompleted;
		}

		public void StopTimer()
		{
			_delayTimer = null;
			_onCompleted = null;
		}

		public void IncDuration(float duration)
		{
			// Needs a running timer; the field is null before StartTimer and after completion or
			// StopTimer.
			_delayTimer.IncDuration(duration);
		}

		public bool Active => _delayTimer != null && _delayTimer.Active;
	}
}
