/*
 * A global popup that lists each mission of the current castle pass season as a row and shows the
 * current step's progress, the remaining goal, the pass purchase state and the time left. Open
 * builds everything through Initialize. Initialize sets the header through SetPassData and the
 * progress through UpdatePassSave, then spawns one UICastlePassItem per season mission. While the
 * popup is open, change events either rebuild the list when the season differs or only refresh the
 * header and progress. m_iSeasonID and m_iMissionID record what is on screen so those events can
 * tell which case applies.
 */
using ObvaTro;
using static ObvaTro.EventEx;
using ObvaTro.ObservableType;

using DG.Tweening;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace FenbeTia {
	public class UICastlePass : UIPopupGlobal<UICastlePass> {

		[SerializeField]
		private Text m_txtStep = null;

		[SerializeField]
		private Slider[] m_sliderSteps = null;

		[SerializeField]
		private Text m_txtGoal = null;

		[SerializeField]
		private Text m_txtRemainTime = null;

		[SerializeField]
		private GameObject m_objPassDisabled = null;

		[SerializeField]
		private UICastlePassItemMaker m_itemMaker = null;

        [SerializeField]
        private UIScrollSetter m_scrollSetter = null;

        [SerializeField]
        private Button m_btnCastlePassBuy = null;

        [SerializeField]
        private Text m_txtCastlePassPrice = null;

        private int m_iSeasonID = 0;
		private int m_iMissionID = 0;
		private string m_szQuestName = string.Empty;

		/// <summary>
		/// Returns the row of the save's current mission. It returns null when there is no save, no
		/// table entry, no item maker or no matching row, and Open then refuses to show the popup.
		/// </summary>
		private RectTransform Initialize(CastlePassSave argPassSave) {
			if(argPassSave == null) {
				return null;
			}
			PassMissionData a_passData = PassMissionData.GetTableData(argPassSave.missionID);
			if(a_passData == null) {
				return null;
			}
			SetPassData(a_passData);
			UpdatePassSave(argPassSave);
			
			RectTransform a_rect = null;					
			if(m_itemMaker != null) {
				// Old rows are cleared first, so a rebuild for a new season leaves no rows from
				// the previous one.
				m_itemMaker.ClearChildren();
				PassMissionData.Group a_group = PassMissionData.GetGroup(a_passData.seasonGroup);
				if(a_group != null && a_group.missionList != null) {
					foreach(PassMissionData a_data in a_group.missionList) {
						UICastlePassItem a_item = m_itemMaker.CreateChild();
						if(a_item == null) {
							continue;
						}
						a_item.Initialize(a_data, argPassSave);
						// Every row receives the same save and decides for itself whether it is
						// done, current or ahead.
						if(a_passData.Id == a_data.Id) {
							a_rect = a_item.transform as RectTransform;
						}
					}
				}
			}
			return a_rect;
		}

		private void SetPassData(PassMissionData argPassData) {
			if(argPassData == null) {
				return;
			}

			m_iSeasonID = argPassData.seasonGroup;
			m_iMissionID = argPassData.Id;
			// The quest name is cached because UpdatePassSave needs it for the goal text on every
			// refresh.
			m_szQuestName = argPassData.questType.GetName();

			if(m_txtStep != null) {
				m_txtStep.text = argPassData.passNumber.ToString();
			}			
		}

		private void UpdatePassSave(CastlePassSave argPassSave) {
			if(argPassSave == null) {
				return;
			}

			if(m_sliderSteps != null) {
				int a_iCount = argPassSave.goalCount;
				// Clamped so the sliders stop at the goal: 12 of 10 shows as 10 of 10.
				int a_iProgress = Mathf.Min(argPassSave.goalProgress, a_iCount);
				int a_iLength = m_sliderSteps.Length;
				for(int i = 0; i < a_iLength; i++) {
					if(m_sliderSteps[i] == null) {
						continue;
					}
					m_sliderSteps[i].minValue = 0.0f;
					m_sliderSteps[i].maxValue = a_iCount;
					m_sliderSteps[i].value = a_iProgress;
				}	
			}

			if(m_txtGoal != null) {
				// Remaining never drops below zero: goal 10 with progress 4 gives 6, and progress
				// 12 gives 0.
				int a_iRemain = Mathf.Max(argPassSave.goalCount - argPassSave.goalProgress, 0);
				// The remaining count is formatted into the localized template here, so the only
				// {0} left is the leading slot, which SetLocalizedTextFormat is given the quest
				// name for.
				string a_szFormat = "{0} : " + string.Format(StringLocalizer.GetLocalizedString("<color=#FF7B00>{0}</color> 남음"), a_iRemain);
				m_txtGoal.SetLocalizedTextFormat(m_szQuestName, a_szFormat);
			}
	
			// The disabled overlay shows while the pass is not bought.
			m_objPassDisabled.SafeSetActive(argPassSave.passEnabled == false);
		}

        public override void Open(On onClose = null) {
            // With expired server time, the expiry event is raised and the popup does not open.
            if(TimeManager.isExpiredServerTime) {
                TimeManager.onExpiredServerTime.Call();
                return;
            }
            var a_rect = Initialize(MissionManager.GetCastlePassToday());
            // Without a current row there is nothing to show or scroll to, so the popup stays
            // closed.
            if(a_rect == null) {
                return;
            }

            base.Open(onClose);
            // Scrolling to the current row happens after base.Open.
            if(m_scrollSetter != null) {
                m_scrollSetter.SetScrollPosition(a_rect);
            }
        }

        public override void Close() {
			base.Close();
			// Rows are destroyed on close and rebuilt by the next Open.
			if(m_itemMaker != null) {
				m_itemMaker.ClearChildren();
			}
		}

		// Events
		private void OnUserInitialized(bool argSuccess) {
			if(argSuccess) {
            }
		}

		private void OnCastlePassChanged(CastlePassSave argPassSave) {
			// A null save requests a close even when the popup is already shut.
			if(argPassSave == null) {
                ReqClose();
				return;
			}
			// Changes are ignored while the popup is closed, because the next Open rebuilds from
			// fresh data.
			if(isOpend == false) {
				return;
			}

			// A different season means a different mission list, so the rows are rebuilt and
			// scrolled to the new current row. Within the same season, only the header and
			// progress change.
			if(CastlePassSave.missionData != null && CastlePassSave.missionData.seasonGroup != m_iSeasonID) {
				RectTransform a_rect = Initialize(argPassSave);
				if(a_rect != null && m_scrollSetter != null) {
                    m_scrollSetter.SetScrollPosition(a_rect);
                }
			} else {
				if(argPassSave.missionID != m_iMissionID) {
					PassMissionData a_passData = PassMissionData.GetTableData(argPassSave.missionID);
					SetPassData(a_passData);
				}
				UpdatePassSave(argPassSave);
			}
		}

        private void OnLocalDayPassed() {
        }

		
		private void OnCastlePassRemainTime(ObInt argRemainTime) {
			if(m_txtRemainTime != null) {
				int a_iRemainTime = argRemainTime;
				// Zero or negative seconds clear the label instead of showing a countdown.
				if(a_iRemainTime > 0) {
					m_txtRemainTime.text = a_iRemainTime.RemainSecondsToString(TimeFormat.GetFullFormat());
				} else {
					m_txtRemainTime.text = string.Empty;
				}
			}
		}
		

		protected override void OnDestroy() {
			base.OnDestroy();
			MissionSave<CastlePassSave>.onChanged.Delete(OnCastlePassChanged);
			MissionManager.castlePassRemainSeconds.DelObserver(OnCastlePassRemainTime);
			NUserManager.isInitialized.DelObserver(OnUserInitialized);
		}

		private void Start() {
            var shopData = NShopData.GetTableData(99001100);
            if(m_btnCastlePassBuy != null) {
                m_btnCastlePassBuy.onClick.AddListener(() => {

                    // 성문 패스 구매 ID 고정
                    UIDialogBuyConfirm.RequestOpen(99001100);
                });
            }

            // The popup starts hidden, and the subscriptions follow.
            CloseSilently();
			MissionSave<CastlePassSave>.onChanged.Add(OnCastlePassChanged);
			MissionManager.castlePassRemainSeconds.AddObserver(OnCastlePassRemainTime, true);
			NUserManager.isInitialized.AddObserver(OnUserInitialized, true);
		}


	}
}
