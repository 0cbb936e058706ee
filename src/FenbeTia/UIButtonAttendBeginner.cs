/*
 * Hides the button that opens the beginner attendance popup once the beginner days are used up and
 * shows it otherwise. Initialize runs this check after user initialization succeeds and again
 * after each attendance.
 */
using ObvaTro;
using ObvaTro.EncryptType;
using ObvaTro.ObservableType;
using UnityEngine;

namespace FenbeTia
{
    public class UIButtonAttendBeginner : MonoBehaviour
	{
        private void Initialize()
        {
            int maxAttendNo = 0;
            // Finds the highest day key in the table; an empty table leaves 0.
            foreach (var attend in BeginnerAttendanceData.Table.Keys)
            {
                if(maxAttendNo < attend)
                    maxAttendNo = attend;
            }

            var nextAttendNo = AttendanceManager.nextAttendNo;
            bool activeSelf = false;
            // The button hides when the next number lies past the last day, or equals the last day
            // while today is already attended. For example, with 7 days, next 8 hides it, and next
            // 7 hides it only after today's attendance.
            if (maxAttendNo < nextAttendNo)
            {
                activeSelf = true;
            }
            else if (maxAttendNo == nextAttendNo)
            {
                if (AttendanceManager.isAttendToday)
                {
                    activeSelf = true;
                }
            }
            
            // activeSelf here means "hide", so the object's active state is its inverse.
            gameObject.SetActive(!activeSelf);
        }

        public void OnClickAttendBeginner()
        {
            UIAttendanceBeginner.RequestOpen();
        }

		private void OnUserInitialized(bool argSuccess)
		{
			if(argSuccess)
            {
                Initialize();
            }
		}

        private void OnAttendDayBeginner(BeginnerAttendanceData argAttendData)
        {
            Initialize();
        }

        private void OnDestroy()
        {
			AttendanceManager.onAttendDayBeginner.Delete(OnAttendDayBeginner);
			NUserManager.isInitialized.DelObserver(OnUserInitialized);
        }

        private void Start()
        {
            AttendanceManager.onAttendDayBeginner.Add(OnAttendDayBeginner);
			NUserManager.isInitialized.AddObserver(OnUserInitialized, true);
        }
    }
}
