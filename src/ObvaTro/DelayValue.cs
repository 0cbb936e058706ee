/*
 * Animates a displayed integer from a start value toward a destination over a set duration, and
 * tints a UI Text while the change is fresh. A SetDelayValue overload records the start time, both
 * endpoints and the tint. UpdateValue and UpdateColor are then called repeatedly and compare
 * against currentTime, which follows unscaledTime. All state lives in the struct, so the caller
 * must keep updating one stored instance; a copy advances on its own.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ObvaTro
{
	/// <summary>
	/// 지연된 수치값을 갱신
	/// </summary>
	[System.Serializable]
	public struct DelayValue
	{
		/// <summary>
		/// When set, replaces the default comma formatting in ApplyText.
		/// </summary>
		public delegate string ValueFormatter(long iValue);

		[SerializeField]
		private float m_fDuration;
		[SerializeField]
		private Color m_colDefault;
		[SerializeField]
		private Color m_colPositive;
		[SerializeField]
		private Color m_colNegative;
		[SerializeField]
		private bool m_bUnscaledTime;

		private float m_fStartTime;
		private long m_iStartValue;
		private long m_iDestValue;
		/// <summary>
		/// Value last shown; the count animates only while it differs from m_iDestValue.
		/// </summary>
		private long m_iCurValue;
		private float m_fColorEndTime;
		private Color m_colorDelay;

		private ValueFormatter m_valueFormatter;

		public float duration { get { return m_fDuration; } set { m_fDuration = value; } }
		public Color defaultColor { get { return m_colDefault; } set { m_colDefault = value; } }
		public Color positiveColor { get { return m_colPositive; } set { m_colPositive = value; } }
		public Color negativeColor { get { return m_colNegative; } set { m_colNegative = value; } }
		public bool unscaledTime { get { return m_bUnscaledTime; } set { m_bUnscaledTime = value; } }
		public ValueFormatter valueFormatter { get { return m_valueFormatter; } set { m_valueFormatter = value; } }

		public long curValue { get { return m_iCurValue; } }

		private float currentTime { get { return m_bUnscaledTime ? Time.unscaledTime : Time.time; } }

		/// <summary>
		/// Continues from whatever is currently shown, so retargeting mid-animation starts from the
		/// partial value instead of jumping.
		/// </summary>
		public void SetDelayValue(long iDestValue)
		{
			SetDelayValue(m_iCurValue, iDestValue);
		}

		public void SetDelayValue(long iStartValue, long iDestValue)
		{
			var color = this.m_colDefault;
			// The tint follows direction: rising uses positiveColor, falling uses negativeColor,
			// and equal values keep defaultColor.
			if (iDestValue > iStartValue)
			{
				color = this.m_colPositive;
			}
			else if (iDestValue < iStartValue)
			{
				color = this.m_colNegative;
			}

			SetDelayValue(iStartValue, iDestValue, color);
		}

		public void SetDelayValue(long iStartValue, long iDestValue, Color colValue)
		{
			// m_iCurValue is left as it is; if it already equals iDestValue, UpdateValue returns
			// at once and no count plays.
			this.m_fStartTime = this.currentTime;
			this.m_iStartValue = iStartValue;
			this.m_iDestValue = iDestValue;
			// The tint ends 0.2 seconds after the count should reach its destination; a start at
			// 10 with duration 1 gives 11.2.
			this.m_fColorEndTime = this.m_fStartTime + this.m_fDuration + 0.2f;
			this.m_colorDelay = colValue;
		}

		/// <summary>
		/// Jumps straight to iValue with no animation, leaving the start value and the tint end
		/// time untouched.
		/// </summary>
		public void SetValue(long iValue, Text textUI)
		{
			this.m_iCurValue = iValue;
			this.m_iDestValue = iValue;

			this.ApplyText(textUI);
		}


		private void ApplyText(Text textUI)
		{
			if (textUI == null)
			{
				return;
			}

			if (m_valueFormatter != null)
			{
				textUI.text = m_valueFormatter(m_iCurValue);
			}
			else
			{
				// Falls back to thousands separators through the long ToStringWithComma extension.
				textUI.text = m_iCurValue.ToStringWithComma();
			}
		}

		public void UpdateValue(Text textUI)
		{
			if (this.m_iCurValue == this.m_iDestValue)
			{
				return;
			}

			var iLerpValue = LerpValue(this.m_iStartValue, this.m_iDestValue, this.m_fStartTime, this.m_fDuration, this.currentTime);
			// Skips the Text assignment when truncation leaves the shown number unchanged.
			if (iLerpValue == this.m_iCurValue)
			{
				return;
			}

			this.m_iCurValue = iLerpValue;
			this.ApplyText(textUI);
		}

		public void UpdateColor(Text textUI)
		{
			UpdateColor(textUI, this.m_colDefault);
		}

		public void UpdateColor(Text textUI, Color colValue)
		{
			if (textUI == null)
			{
				return;
			}

			var col = colValue;
			// Until m_fColorEndTime passes, the stored direction tint wins over colValue.
			if (this.m_fColorEndTime > this.currentTime)
			{
				col = this.m_colorDelay;
			}

			// Writes only on change, so the UI component gets no redundant assignments.
			if (textUI.color != col)
			{
				textUI.color = col;
			}
		}

		/// <summary>
		/// Linear interpolation on whole numbers: for start 100, destination 200, duration 1 and
		/// 0.25 seconds elapsed, progress 0.25 gives (long)(100 * 0.25) = 25 and a result of 125.
		/// The step is truncated toward zero, so a falling distance of -100 at the same progress
		/// moves by -25.
		/// </summary>
		public static long LerpValue(long iCurValue, long iDestValue, float fStartTime, float fDuration, float currentTime)
		{
			// A non-positive duration snaps to the destination instead of dividing by zero.
			if (fDuration <= 0f || iCurValue == iDestValue)
			{
				return iDestValue;
			}

			var fProgress = (currentTime - fStartTime) / fDuration;
			// Progress is clamped at both ends: times before the start return the start value, and
			// times past the end return the destination.
			if (fProgress >= 1f)
			{
				return iDestValue;
			}
			else if (fProgress <= 0f)
			{
				return iCurValue;
			}

			var iDistance = iDestValue - iCurValue;
			var iProgressDist = (long)(iDistance * fProgress);

			var iResult = iCurValue + iProgressDist;

			return iResult;
		}
	}
}
