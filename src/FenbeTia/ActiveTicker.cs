/*
 * Measures durations in fixed-update ticks rather than seconds, taking the current tick from real
 * time since startup divided by the fixed step, plus any skipped ticks. Start records the start
 * and end ticks. Pause freezes elapsed time at the paused tick. Resume pushes the end tick back by
 * the paused span and also adds that span to _pausedDurationTick, so duration and elapsed stay net
 * of pauses. Subclasses replace GetCurrentTick to use another clock.
 */
using UnityEngine;
using System;

namespace FenbeTia
{
	// PhysicTimer Ticker 버전. Physic 업데이트마다 작동.

	public class ActiveTicker
	{
		private int _startTick;
		private int _endTick;
		protected int SkippedTick;

		private int? _pausedTick;   // startTime, endTick 에 포함된 Tick. Duration 조회시 제외해야 한다.
		private int _pausedDurationTick; // 일시중지된 모든 구간 Tick. Duration 조회시 제외해야 한다.

		public ActiveTicker()
		{
			this.Init();
		}

		public ActiveTicker(float durationSeconds) : this()
		{
			this.Start(durationSeconds);
		}

		public ActiveTicker(int durationTick) : this()
		{
			this.Start(durationTick);
		}

		public int ElapsedTick
		{
			get
			{
				if (_pausedTick != null)
				{
					// While paused, elapsed is frozen at the tick where Pause was called.
					return _pausedTick.Value - _startTick - _pausedDurationTick;
				}

				return GetCurrentTick() - _startTick - _pausedDurationTick;
			}
		}

		public int RemainTick => Mathf.Max(_endTick - GetCurrentTick(), 0);

		public float RemainTime => this.RemainTick * Time.fixedDeltaTime;

		public int DurationTick => _endTick - _startTick - _pausedDurationTick;

		public float DurationTime => this.DurationTick * Time.fixedDeltaTime;

		public bool Active
		{
			get
			{
				if (this.Paused)
				{
					return true;
				}

				return GetCurrentTick() < _endTick;
			}
		}

		public bool Paused => _pausedTick != null;

		public float Progress => Math.Min((float)this.ElapsedTick / this.DurationTick, 1.0f);

		protected void Init()
		{
			SkippedTick = 0;
			_startTick = _endTick = GetCurrentTick();
			_pausedDurationTick = 0;
			_pausedTick = null;
		}

		public void Pause()
		{
			if (this.Paused)
			{
				return;
			}

			_pausedTick = GetCurrentTick();
		}

		public void Resume()
		{
			if (_pausedTick == null)
			{
				return;
			}

			// Example: start 100, end 160, paused at 120 and resumed at 150 makes end 190 and the
			// paused total 30, so DurationTick stays 60 and elapsed at 150 is 20.
			int pausedDuration = GetCurrentTick() - _pausedTick.Value;
			this.IncDuration(pausedDuration);

			_pausedDurationTick += pausedDuration;
			_pausedTick = null;
		}

		public void Start(float durationSeconds, int skipTick = 0)
		{
			// SkippedTick is cleared before the start tick is read, so the start is unskipped;
			// setting skipTick afterwards makes elapsed begin at skipTick.
			SkippedTick = 0;

			this._startTick = this.GetCurrentTick();
			// Seconds are truncated to whole ticks: 1.5 s with a 0.5 s step gives 3.
			this._endTick = _startTick + (int)(durationSeconds / Time.fixedDeltaTime);

			SkippedTick = skipTick;

			this._pausedDurationTick = 0;
			this._pausedTick = null;
		}

		public void Start(int durationTick, int skipTick = 0)
		{
			SkippedTick = 0;

			this._startTick = this.GetCurrentTick();
			this._endTick = _startTick + durationTick;

			SkippedTick = skipTick;

			this._pausedDurationTick = 0;
			this._pausedTick = null;
		}

		public void Skip(int skipTick)
		{
			SkippedTick += skipTick;
		}

		public void Stop()
		{
			this.Start(0, 0);
		}

		public void IncDuration(int durationTick)
		{
			_endTick += durationTick;
		}

		protected virtual int GetCurrentTick()
		{
			return Mathf.RoundToInt(Time.realtimeSinceStartup / Time.fixedDeltaTime) + SkippedTick;
		}
	}
}
