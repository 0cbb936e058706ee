/*
 * Tracks a countdown in seconds against the clock chosen at construction: scaled game time, fixed
 * time, real time since startup, or server time measured from the moment the timer was built.
 * Resume extends the end time by the paused span and adds that span to _pausedDuration, so
 * DurationTime and ElapsedTime leave out pauses. A paused timer still reports Active.
 */
using UnityEngine;
using System;
using ObvaTro;

namespace FenbeTia
{
	// 유니티 Time 기준으로 작동하는 타이머

	public class ActiveTimer
	{
		private readonly TimerUpdateType _type;

		private float _startTime;
		private float _skippedTime;

		private float _endTime;
		private float? _pausedTime;    // startTime, endTime 에 포함된 시간. Duration 조회시 제외해야 한다.
		private float _pausedDuration; // 일시중지된 모든 구간 시간. Duration 조회시 제외해야 한다.

		private DateTime _standardServerTime;

		public ActiveTimer(TimerUpdateType type)
		{
			_type = type;

			_skippedTime = 0;
			_pausedDuration = 0;
			_pausedTime = null;

			// The server reference is captured before GetTime is first called, because the
			// ServerUpdate branch subtracts it.
			if (type == TimerUpdateType.ServerUpdate)
			{
				_standardServerTime = ObvaTro.TimeManager.Now;
			}

			_startTime = _endTime = GetTime();
		}

		public ActiveTimer(TimerUpdateType type, float duration) : this(type)
		{
			this.Start(duration);
		}

		public float ElapsedTime
		{
			get
			{
				if (_pausedTime != null)
				{
					return _pausedTime.Value - _startTime - _pausedDuration;
				}

				return GetTime() - _startTime - _pausedDuration;
			}
		}

		/// <summary>
		/// RemainTime keeps falling while paused, since it reads the live clock; it is clamped at
		/// 0.
		/// </summary>
		public float RemainTime => Mathf.Max(_endTime - GetTime(), 0);

		public float DurationTime => _endTime - _startTime - _pausedDuration;

		public bool Active
		{
			get
			{
				if (this.Paused)
				{
					return true;
				}

				return GetTime() < _endTime;
			}
		}

		public bool Paused => _pausedTime != null;

		public float Progress => Math.Min(ElapsedTime / DurationTime, 1.0f);

		public void Pause()
		{
			if (this.Paused)
			{
				return;
			}

			_pausedTime = GetTime();
		}

		public void Resume()
		{
			if (_pausedTime == null)
			{
				return;
			}

			float pausedDuration = GetTime() - _pausedTime.Value;
			this.IncDuration(pausedDuration);

			_pausedDuration += pausedDuration;
			_pausedTime = null;
		}

		public void Start(float duration, float skipTime = 0)
		{
			// _skippedTime is zeroed before the start is read, so the start is unskipped; the new
			// skipTime then counts as already elapsed.
			_skippedTime = 0;

			_startTime = GetTime();
			_endTime = _startTime + duration;

			_skippedTime = skipTime;

			_pausedDuration = 0;
			_pausedTime = null;
		}

		public void Skip(float skipTime)
		{
			_skippedTime += skipTime;
		}

		public void Stop()
		{
			this.Start(0, 0);
		}

		public void IncDuration(float duration)
		{
			_endTime += duration;
		}

		private float GetTime()
		{
			switch (_type)
			{
				case TimerUpdateType.Update: return Time.time + _skippedTime;
				case TimerUpdateType.FixedUpdate: return Time.fixedTime + _skippedTime;
				case TimerUpdateType.IndependentUpdate: return Time.realtimeSinceStartup + _skippedTime;

				// This branch ignores _skippedTime, so Skip and a skipTime given to Start do not
				// move it.
				case TimerUpdateType.ServerUpdate:
				{
					// 참고로 3자리(ms, 0.001초) 밖에 나오질 않는다.
					return (float)(ObvaTro.TimeManager.Now - _standardServerTime).TotalSeconds;
				}

				default:
					throw new ArgumentOutOfRangeException();
			}
		}
	}
}
