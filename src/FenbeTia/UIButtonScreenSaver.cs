/*
 * Shows itself only while auto play is on, and a click turns the screen saver on.
 */
using ObvaTro;
using ObvaTro.ObservableType;
using UnityEngine;

namespace FenbeTia {

	public class UIButtonScreenSaver : MonoBehaviour {

		public void OnClickScreenSaver() {
			NUserManager.SetScreenSave(true);
		}

		void OnAutoPlay(ObEncBool argIsAuto) {
			bool enable = (bool)argIsAuto;
			gameObject.SetActive(enable);
		}

		void OnDestroy() {
			NUserManager.isAutoPlay.DelObserver(OnAutoPlay);
		}

		void Start() {
			NUserManager.isAutoPlay.AddObserver(OnAutoPlay, true);
		}

	}
}
