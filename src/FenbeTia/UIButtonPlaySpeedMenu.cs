/*
 * A collapsible speed menu: Open hides the button and shows the items, and Close reverses that.
 * Each battle speed change, subscribed in Start, writes that speed's name and icon to the header.
 * It shows the indicator only for speed index 0 and then closes the menu, so choosing an item
 * collapses it.
 */
using ObvaTro;
using ObvaTro.EncryptType;
using static ObvaTro.EventEx;
using UnityEngine;
using UnityEngine.UI;

namespace FenbeTia {

	public class UIButtonPlaySpeedMenu : MonoBehaviour {

		[SerializeField]
		private GameObject m_objButton;

		[SerializeField]
		private GameObject m_objMenuItems;

		[SerializeField]
		private Text m_txtName;

		[SerializeField]
		private Image m_imgSpeed;

		[SerializeField]
		private GameObject m_objIndicator;

		public void Open() {
			m_objButton.SafeSetActive(false);
			m_objMenuItems.SafeSetActive(true);
		}
		public void Close() {
			m_objButton.SafeSetActive(true);
			m_objMenuItems.SafeSetActive(false);
		}
		public void OnClickMenu() {
			Open();
		}

		void OnBattleSpeed(int argSpeedIdex) {
			BattleSpeed battleSpeed = NUserSettings.data.GetBattleSpeed(argSpeedIdex);
			if (m_txtName != null) {
				m_txtName.SetLocalizedText(battleSpeed.name);
			}
			if (m_imgSpeed != null) {
				m_imgSpeed.sprite = battleSpeed.icon;
			}
			m_objIndicator.SafeSetActive(argSpeedIdex == 0);
			Close();
		}

		void OnDestroy() {
			NUserManager.battleSpeed.Unsubscribe(OnBattleSpeed);
		}

		void Start() {
			NUserManager.battleSpeed.Subscribe(OnBattleSpeed);
		}
	}
}
