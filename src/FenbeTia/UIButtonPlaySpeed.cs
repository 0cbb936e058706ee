/*
 * A button for one battle speed. Start reads that speed's name and icon from the settings data and
 * subscribes to the current battle speed to toggle the selected marker. For speeds limited to the
 * season ticket, it also shows the ticket's remaining time. A click sets the battle speed to the
 * linked next button's index, or to its own index when none is linked, unless the speed is locked.
 * A locked speed opens the play-speed shop tab instead, or raises the expired-server-time event.
 */
using ObvaTro;
using ObvaTro.EncryptType;
using static ObvaTro.EventEx;
using ObvaTro.ObservableType;
using UnityEngine;
using UnityEngine.UI;

namespace FenbeTia {

	public class UIButtonPlaySpeed : MonoBehaviour {

		[SerializeField]
		private Text m_txtSpeed;

		[SerializeField]
		private Image[] m_imgIcons;

		[SerializeField]
		private UIButtonPlaySpeed m_uiNextSpeed;

		[SerializeField]
		private GameObject m_objSelected;
		[SerializeField]
		int m_iBattleSpeedIndex = 1;

		[SerializeField]
		private Text m_txtRemainTime;

		/// <summary>
		/// Set in Start from the speed's data, and it decides whether OnClick enforces the season
		/// ticket.
		/// </summary>
		bool m_bSpeedSeasonOnly;

		public void OnClick() {
			bool isInSpeedSeason = NUserManager.isInSpeedSeasonTicket;

			if (m_bSpeedSeasonOnly && isInSpeedSeason == false) {

				// While server time is marked expired, the expired handler runs instead of the
				// shop opening.
				if (TimeManager.isExpiredServerTime) {
					TimeManager.onExpiredServerTime.Call();
				} else {
					UIShop.RequestOpen(SHOP_TAB.PLAY_SPEED);
				}
				return;
			}
			// 다음 속도로 변경
			if (m_uiNextSpeed != null) {
				NUserManager.SetBattleSpeed(m_uiNextSpeed.m_iBattleSpeedIndex);
			} else {
				NUserManager.SetBattleSpeed(m_iBattleSpeedIndex);
			}
		}

		void OnBattleSpeed(int argSpeedIndex) {
			bool isActive = (m_iBattleSpeedIndex == argSpeedIndex);
			m_objSelected.SafeSetActive(isActive);
		}

		void OnSpeedSeasonTicketRemainTime(ObInt argRemainTime) {
			if (m_txtRemainTime == null) { return; }
			int iRemainTime = argRemainTime;
			// A remaining time of zero or less clears the label instead of formatting it.
			if (iRemainTime > 0) {
				m_txtRemainTime.text = IntExtensions.RemainSecondsToString(iRemainTime);
			} else {
				m_txtRemainTime.text = string.Empty;
			}
		}

		void OnDestroy() {
			NUserManager.battleSpeed.Unsubscribe(OnBattleSpeed);
			NUserManager.speedSeasonTicketRemainTime.DelObserver(OnSpeedSeasonTicketRemainTime);
		}

		void Start() {
			BattleSpeed battleSpeed = NUserSettings.data.GetBattleSpeed(m_iBattleSpeedIndex);
			if (m_txtSpeed != null) {
				m_txtSpeed.SetLocalizedText(battleSpeed.name);
			}
			if (m_imgIcons != null) {
				for (int i = 0, imax = m_imgIcons.Length; i < imax; ++i) {
					if (m_imgIcons[i] == null) { continue; }
					m_imgIcons[i].sprite = battleSpeed.icon;
				}
			}
			NUserManager.battleSpeed.Subscribe(OnBattleSpeed);

			// Only season-only speeds observe the remaining time; for other speeds the label is
			// blanked once.
			if (battleSpeed.isSpeedSeasonOnly) {
				m_bSpeedSeasonOnly = true;
				NUserManager.speedSeasonTicketRemainTime.AddObserver(OnSpeedSeasonTicketRemainTime);
			} else if (m_txtRemainTime != null) {
				m_txtRemainTime.text = string.Empty;
			}
		}

	}
}
