/*
 * Shows a popup listing the beginner attendance days from BeginnerAttendanceData in Id order and
 * marks whether today's day can still be claimed. Start closes it silently and waits for user
 * initialization. OnUserInitialized then subscribes to attendance, local-day and game-state events
 * and checks the current game state at once. OnGameState opens the popup on the title or
 * battle-ready state, but only after the tutorial is finished and outside auto play.
 * m_bCheckAttendance holds it back once it has opened or the user has attended today, and
 * OnLocalDayPassed clears it. A successful attendance closes the popup through
 * OnAttendDayBeginner.
 */
using ObvaTro;
using ObvaTro.EncryptType;
using ObvaTro.ObservableType;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace FenbeTia
{
    public class UIAttendanceBeginner : UIPopupGlobal<UIAttendanceBeginner>
    {
        [SerializeField] private UIAttendanceItemMaker m_itemMaker;
        [SerializeField] private UIScrollSetter        m_scrollSetter;
		[SerializeField] private GameObject            m_objAvailable;
		[SerializeField] private GameObject            m_objUnavailable;

		private bool m_bCheckAttendance = false;

		public override void Open(EventEx.On onClose = null)
		{
			// With expired server time, the expiry handler runs instead and nothing is built or
			// opened.
			if(TimeManager.isExpiredServerTime)
			{
				TimeManager.onExpiredServerTime.Call();
				return;
			}

			if (m_itemMaker == null)
			{
				return;
			}

			// Clearing first keeps rows from an earlier Open from piling up under the maker.
			m_itemMaker.ClearChildren();

			var todayAttendNo = AttendanceManager.GetTodayAttendNo();
			var lastAttendNo = (int)AttendanceManager.lastAttendDay;
			var maxAttendNo = 0;
			RectTransform focusObj = null;
			// Ordering by Id lays the rows out in day order whatever order the table stores them
			// in, while maxAttendNo records the highest Id seen.
			foreach (var attend in BeginnerAttendanceData.Table.Values.OrderBy(x => x.Id))
			{
				if (attend == null)
					continue;

				var item = m_itemMaker.CreateChild();
				if (item == null)
					continue;
				
				item.Initialize(attend, todayAttendNo, lastAttendNo);
				if (attend.Id == todayAttendNo)
				{
					focusObj = item.transform as RectTransform;
				}

				maxAttendNo = (maxAttendNo < attend.Id) ? attend.Id : maxAttendNo;
			}

			// If today's number lies past every day in the table, for example today 8 with days 1
			// to 7, the rows are removed and base.Open is never reached, so the popup stays
			// closed.
			if(maxAttendNo < todayAttendNo)
			{
				//다음 출석 데이터가 없다면, 이 팝업 호출 시 비정상적인 처리이므로 바로 종료처리함.
				m_itemMaker.ClearChildren();
				return;
			}

			// Exactly one of the two objects is shown, depending on whether today's number can
			// still be attended.
			bool bAvailable = AttendanceManager.IsAttendable(todayAttendNo);
			m_objAvailable.SafeSetActive(bAvailable);
			m_objUnavailable.SafeSetActive(!bAvailable);
			base.Open(onClose);

			// Scrolling runs after base.Open and only when a row matched today's number; with no
			// such row the scroll position is left as it is.
			if(m_scrollSetter != null && focusObj != null)
			{
				m_scrollSetter.SetScrollPosition(focusObj);
			}
		}
		
		public void OnClickAttend()
		{
			// Once today is already attended, the button only closes the popup.
			if (AttendanceManager.isAttendToday)
			{
				ReqClose();
				return;
			}

			// A false result closes the popup at once; otherwise it stays open until
			// OnAttendDayBeginner closes it.
			if (!AttendanceManager.ReqAttendDayBeginner(AttendanceManager.GetTodayAttendNo()))
			{
				ReqClose();
			}
		}

        private void OnUserInitialized(bool argSuccess)
        {
            if (!argSuccess)
                return;

            m_bCheckAttendance = AttendanceManager.isAttendToday;
			AttendanceManager.onAttendDayBeginner.Add(OnAttendDayBeginner);
			
			TimeManager.onLocalDayPassed.Add(OnLocalDayPassed);
			NGameController.onGameState.Add(OnGameState);
			// Calling with the current state covers a game that is already on the title or
			// battle-ready screen when initialization completes.
			OnGameState(NGameController.GameState);
		}

        private void OnLocalDayPassed()
		{
			m_bCheckAttendance = false;
		}

        private void OnGameState(GameState argGameState)
        {
            if(m_bCheckAttendance)
                return;
			if (!TutorialManager.isFinished)
				return;

			if(argGameState == GameState.BattleReady ||
				argGameState == GameState.Title)
			{
				if((bool)NUserManager.isAutoPlay == false)
				{
	                m_bCheckAttendance = true;
	                Open();
				}
			}
		}
		
		private void OnAttendDayBeginner(BeginnerAttendanceData argAttendData)
        {
            ReqClose();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            AttendanceManager.onAttendDayBeginner.Delete(OnAttendDayBeginner);
			TimeManager.onLocalDayPassed.Delete(OnLocalDayPassed);
			NGameController.onGameState.Delete(OnGameState);
            NUserManager.isInitialized.DelObserver(OnUserInitialized);
        }

        private void Start()
        {
			// Starting closed means the popup only appears through Open.
			CloseSilently();
			NUserManager.isInitialized.AddObserver(OnUserInitialized, true);
		}
    }
}
