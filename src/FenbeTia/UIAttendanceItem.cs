/*
 * One row of the beginner attendance list. Initialize fills the day label, name, icon and reward
 * slots from a BeginnerAttendanceData, then picks one of three states by comparing the row's day
 * with the last attended number and today's number. Each row also listens for attendance results
 * itself and switches to rewarded when its own day is attended. OnClickAttend requests attendance
 * for the row's day.
 */
using ObvaTro;
using UnityEngine;
using UnityEngine.UI;

namespace FenbeTia
{
    public class UIAttendanceItem : MonoBehaviour
	{
		[SerializeField] private Text            m_txtDay;
		[SerializeField] private Text            m_txtName;
		[SerializeField] private Text            m_txtDesc;
		[SerializeField] private Image           m_imgIcon;
		[SerializeField] private UIDialogRewardItem[]   m_uiRewards;
		
		[SerializeField] private GameObject      m_objToday;
		[SerializeField] private GameObject[]    m_objRewarded;
		[SerializeField] private GameObject[]    m_objReadyReward;

		/// <summary>
		/// The row's day number, set by Initialize and read by the click and event handlers; it is
		/// 0 until Initialize runs.
		/// </summary>
		private int m_iDayNo;

        public void Initialize(BeginnerAttendanceData argAttend, int argTodayAttendNo, int argLastAttendNo)
        {
            if (argAttend == null)
            {
                return;
            }

			m_iDayNo = argAttend.Id;

			if (m_txtDay != null)
			{
				m_txtDay.SetLocalizedTextFormat(m_iDayNo.ToString(), "{0}일차");
			}
			
			if (m_txtName != null)
			{
				m_txtName.SetLocalizedText(argAttend.name);
			}
			if (m_txtDesc != null)
			{
				m_txtDesc.SetLocalizedText("可领取");
			}
			if (m_imgIcon != null)
			{
				m_imgIcon.sprite = NResourceManager.LoadSprite(ResourceCategoryType.IconReward, argAttend.iconPath);
			}
			
			if(m_uiRewards != null)
			{
				// Slot i shows reward i of the data. Only currency and equip item rewards
				// initialize a slot; any other type leaves the slot as it was.
				for (int i = 0, imax = m_uiRewards.Length; i < imax; ++i)
				{
					if (m_uiRewards[i] == null)
					{
						continue;
					}
					
					RewardData rewardData = argAttend.GetRewardData(i);
					switch (rewardData.type)
					{
						case REWARD_TYPE.CURRENCY:
						{
							m_uiRewards[i].Initialize(new CurrencyAmount((CURRENCY)rewardData.rewardID, rewardData.rewardAmount));								
						}
						break;
						
						case REWARD_TYPE.EQUIP_ITEM:
						{
							m_uiRewards[i].Initialize(EquipItemData.GetTableData(rewardData.rewardID));
						}
						break;
					}
				}
			}
			
			// The today marker depends only on today's number. The state below checks the last
			// attended day first: with last 4 and today 5, days 1 to 4 show rewarded, day 5 shows
			// ready, and day 6 onward shows neither.
			m_objToday.SafeSetActive(m_iDayNo == argTodayAttendNo);

			// 줌인할 상태 구분 (출석완료, 오늘)
			if(m_iDayNo <= argLastAttendNo)
			{
				SetRewarded(true);
				SetReadyReward(false);
			}
			else 
			{
				if(m_iDayNo == argTodayAttendNo)
			{
				SetRewarded(false);
				SetReadyReward(true);
			}
				else
			{
				SetRewarded(false);
				SetReadyReward(false);
			}
		}
		}

		private void SetRewarded(bool bAttend)
		{
			m_objRewarded.SetActiveAll(bAttend);
		}

		private void SetReadyReward(bool bReady)
		{
			m_objReadyReward.SetActiveAll(bReady);
		}

		public void OnClickAttend()
		{
			// The request's result is ignored here; the row's look changes only through
			// OnAttendDayBeginner.
			AttendanceManager.ReqAttendDayBeginner(m_iDayNo);
		}

        private void OnAttendDayBeginner(BeginnerAttendanceData argAttend)
        {
            if (argAttend == null)
                return;

			// Every row receives the event, and only the row whose day matches changes.
			if (argAttend.Id == m_iDayNo)
			{
				SetRewarded(true);
				SetReadyReward(false);
			}
        }

        private void OnDestroy()
        {
			AttendanceManager.onAttendDayBeginner.Delete(OnAttendDayBeginner);
		}

		private void Start()
		{
			// Subscribed in Start and removed again in OnDestroy.
			AttendanceManager.onAttendDayBeginner.Add(OnAttendDayBeginner);
		}
	}
}
