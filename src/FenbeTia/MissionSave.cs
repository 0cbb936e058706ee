/*
 * Records one mission's progress toward a goal count and reports its state from that progress and
 * a rewarded flag. Construction calls Initialize, which resets progress and the reward flag.
 * SetProgress or IncProgress then moves progress while the mission is in progress, and SetRewarded
 * closes it out once it is complete. Each accepted change stamps the local time and raises the
 * static onChanged event with the instance.
 */
using System;
using UnityEngine;
using ObvaTro;
using static ObvaTro.EventEx;

namespace FenbeTia
{
	/// <summary>
	/// 미션에서 갖고있어야하는 정보
	/// </summary>
	[Serializable]
	public class MissionSave<T> where T : MissionSave<T>
	{
		public enum STATE
		{
			NONE,
			PROGRESS,
			COMPLETE,
			REWARDED
		}

		/// <summary>
		/// Being a static field of a generic class, one event is shared by every instance of the
		/// same T and is separate for each T.
		/// </summary>
		public static Type<T> onChanged = new Type<T> ();

		protected int m_iMissionID = -1; // 미션키
		protected int m_iGoalCount = 0; // 미션의 목표량
		protected int m_iGoalProgress = 0; // 미션의 목표 진행치
		protected bool m_bRewarded = false; // 보상을 받았는가..

		protected DateTime m_dateLastProgress = DateTime.MinValue;

		public MissionSave (int newID, int newGoalCount)
		{
			m_iMissionID = newID;
			Initialize (newGoalCount);
		}

		public int missionID { get { return m_iMissionID; } }

		public int goalCount { get { return m_iGoalCount; } }
		public int goalProgress { get { return m_iGoalProgress; } }

		public DateTime lastProgressTime { get { return m_dateLastProgress; } }

		/// <summary>
		/// The base getter never yields NONE, and a goal count of zero or less makes a fresh
		/// mission COMPLETE at once.
		/// </summary>
		public virtual STATE state
		{
			get
			{
				if (m_bRewarded) { return STATE.REWARDED; }
				if (m_iGoalProgress >= m_iGoalCount) { return STATE.COMPLETE; }
				return STATE.PROGRESS;
			}
		}

		public bool isComplete { get { return state == STATE.COMPLETE; } }

		/// <summary>
		/// 초기화 합니다.
		/// </summary>
		/// <param name="newGoalCount"></param>
		protected virtual void Initialize (int newGoalCount)
		{
			m_iGoalCount = newGoalCount;

			m_iGoalProgress = 0;
			m_dateLastProgress = TimeManager.LocalNow;

			m_bRewarded = false;

			onChanged.Call ( this as T);
		}

		/// <summary>
		/// 목표진행치의 증가
		/// </summary>
		/// <param name="iCount"></param>
		public bool IncProgress (int iCount)
		{
			return SetProgress (m_iGoalProgress + iCount);
		}

		/// <summary>
		/// 미션 완료 체크
		/// </summary>
		/// <param name="iProgress"></param>
		public virtual bool SetProgress (int iProgress)
		{
			if (iProgress == m_iGoalProgress) { return false; } // 동일 조건 체크
			// Once a mission is complete or rewarded, further progress is refused, so progress
			// cannot be lowered again.
			if (state != STATE.PROGRESS) { return false; } // 상태 체크

			DateTime lastProgress = TimeManager.LocalNow;

			// Progress is kept within 0 and the goal count: with goal 10 and progress 8,
			// IncProgress(5) asks for 13, stores 10 and the state becomes COMPLETE.
			int iNewProgress = Mathf.Clamp (iProgress, 0, m_iGoalCount);

			m_dateLastProgress = lastProgress;
			m_iGoalProgress = iNewProgress;

			onChanged.Call ( this as T);

			return true;
		}

		public bool SetRewarded ()
		{
			// A reward is granted only from COMPLETE, so a second call returns false because the
			// state is then REWARDED.
			if (state != STATE.COMPLETE) { return false; } // 상태 체크

			DateTime lastProgress = TimeManager.LocalNow;

			m_dateLastProgress = lastProgress;
			m_bRewarded = true;
			onChanged.Call (this as T);

			return true;
		}
	}
}
