/*
 * Game-clock variant of ActiveTicker: ticks follow NGameController.GameControlTick plus skipped
 * ticks, and read as 0 until that counter is positive.
 */
using UnityEngine;

namespace FenbeTia
{
	public class ActiveGameTicker : ActiveTicker
	{
		public ActiveGameTicker() : base()
		{
		}

		public ActiveGameTicker(float durationSeconds) : base(durationSeconds)
		{
		}

		public ActiveGameTicker(int durationTick) : base(durationTick)
		{
		}

		protected override int GetCurrentTick()
		{
			return (NGameController.GameControlTick > 0) ? NGameController.GameControlTick + SkippedTick : 0;
		}
	}
}
