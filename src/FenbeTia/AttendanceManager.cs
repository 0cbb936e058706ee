using System;
using ObvaTro;
using ObvaTro.CloudOnce;
using ObvaTro.ObservableType;
using UnityEngine;

namespace FenbeTia
{
	public class AttendanceManager : MonoBehaviour
	{
		#region Event

		// PeriodData가 새로 설정될때.
		public static EventEx.Type onInitPeriod;

		// 신규유저 출석 요청에 성공했을 때.
		public static EventEx.Type<BeginnerAttendanceData> onAttendDayBeginner;

		#endregion

		#region CloudVariables

		// 마지막 출석체크를 한 Day
		private static CloudObEncInt s_iLastAttendDay = new CloudObEncInt("CLOUD_LAST_ATTEND_DAY", PersistenceType.Latest, 0, 0);

		// 마지막으로 출석체크를 한 시간. UTC Zero Time(Local).
		private static CloudValueDateTime s_dateLastAttend = new CloudValueDateTime("CLOUD_LAST_ATTEND_TIME", PersistenceType.Highest, DateTime.MinValue, DateTime.MinValue);

		#endregion

		#region Static_Variables

		// 주기가 변경된 날짜.
		private DateTime m_dateInitialized = DateTime.MinValue;

		#endregion

		#region Static_Properties

		// 마지막으로 출석한 Day
		public static ObEncInt lastAttendDay => s_iLastAttendDay.observer;

		// 마지막으로 출석한 시간.
		public static DateTime lastAttendTime => s_dateLastAttend.value;

		// 다음에 출석할 Day
		// 오늘 출석값을 찍었을 경우는 계산되지 않은 다음 값이다.
		public static int nextAttendNo
		{
			get
			{
				// Equals lastAttendDay once today is attended, so the same number can't be claimed
				// twice.
				int iLatestDay = lastAttendDay;

				if (isAttendToday)
				{
					// 오늘 출석체크는 다 했다.
					return iLatestDay;
				}
				else
				{
					return iLatestDay + 1;
				}
			}
		}

		// 오늘 이미 출석체크를 했는지 여부.
		public static bool isAttendToday => !lastAttendTime.HasDayPassed(ObvaTro.TimeManager.LocalNow);

		#endregion

		#region Static_Method

		// 오늘 진행해야하는 출석체크의 No.
		public static int GetTodayAttendNo()
		{
			// Advances at most one step per check-in, no matter how many days were missed.
			// Example: last day 3 attended five days ago gives min(8, 4) = 4; attended today gives
			// 3.
			int iLatestDay = lastAttendDay;
			if (iLatestDay > 0)
			{
				// 최근출석일과 오늘과의 날짜차이
				TimeSpan delta = ObvaTro.TimeManager.LocalNow.Today() - lastAttendTime.Today();

				return Math.Min(iLatestDay + delta.Days, iLatestDay + 1);
			}
			else
			{
				return 1;
			}
		}

		// 해당 날의 출석 데이터를 받을 수 있는지 여부.
		public static bool IsAttendable(int argDay)
		{
			// Together the checks require argDay == lastAttendDay + 1 and no check-in yet today.
			int iNextDay = nextAttendNo;

			if (iNextDay != argDay)
			{
				return false;
			}

			// 오늘 출석해야하는 날이 아니다.
			if (iNextDay == lastAttendDay)
			{
				return false;
			}

			return true;
		}

		// 신규유저에 대한 출석체크 요청.
		public static bool ReqAttendDayBeginner(int argDay)
		{
			int iNextDay = nextAttendNo;

			if (iNextDay != argDay)
			{
				return false;
			}

			// 오늘 출석해야하는 날이 아니다.
			if (iNextDay == lastAttendDay)
			{
				return false;
			}

			// A missing table row ends the schedule; this returns false with nothing saved.
			BeginnerAttendanceData attendanceData = BeginnerAttendanceData.GetTableData(iNextDay);
			if (attendanceData == null)
			{
				return false;
			}

			// 출석보상 보상 추가.
			foreach (CurrencyAmount amount in attendanceData.rewards)
			{
				NUserManager.AddMoney(amount, "출석보상");
			}

			// Day and time are saved after the rewards are granted and before the event, so
			// listeners see the new lastAttendDay.
			s_iLastAttendDay.SetValue(iNextDay);
			s_dateLastAttend.SetValue(ObvaTro.TimeManager.LocalNow);
			onAttendDayBeginner.Call(attendanceData);

			return true;
		}

		#endregion

		#region Local_Methods

		public void Initialize()
		{
			DateTime timeNow = ObvaTro.TimeManager.LocalNow;

			// 오늘 이미 조회한 상태.
			if (!m_dateInitialized.HasDayPassed(timeNow))
			{
				return;
			}

			// Stamping the time makes later calls on the same local day return early, so both the
			// user-init and the day-passed callbacks can call this.
			m_dateInitialized = timeNow;

			// True only while lastAttendDay is 0, before the first check-in. It then re-stores 0
			// and fires onInitPeriod.
			if (nextAttendNo == 1 && !isAttendToday)
			{
				s_iLastAttendDay.SetValue(0);
				onInitPeriod.Call();
			}
		}

		private void OnUserInitialized(bool argSuccess)
		{
			this.Initialize();
		}

		private void OnLocalDayPassed()
		{
			this.Initialize();
		}

		private void OnDestroy()
		{
			// Both sources are static, so these handlers must be removed or they outlive this
			// object.
			NUserManager.isInitialized.DelObserver(OnUserInitialized);
			ObvaTro.TimeManager.onLocalDayPassed.Delete(OnLocalDayPassed);
		}

		#endregion

		#region MonoBehaviours

		private void Start()
		{
			NUserManager.isInitialized.AddObserver(OnUserInitialized, true);
			ObvaTro.TimeManager.onLocalDayPassed.Add(OnLocalDayPassed);
		}

		#endregion
	}
}
