/*
 * A HUD button that summarizes today's castle pass and opens the full pass popup when clicked.
 * Enabling the button, or a successful user initialization, rebuilds it from
 * MissionManager.GetCastlePassToday(). Pass change events pass the changed save straight into
 * UpdateCastlePass. The root stays hidden until the user is initialized and the tutorial is
 * finished.
 */
using ObvaTro;

using UnityEngine;
using UnityEngine.UI;

namespace FenbeTia {
	public class UIButtonCastlePass : MonoBehaviour {

		[SerializeField]
		private GameObject m_objRoot = null;

		[SerializeField]
		private Text m_txtStep = null;

		[SerializeField]
		private Slider m_sliderStep = null;

		[SerializeField]
		private GameObject m_objIndicator = null;
		
		private void Initialize() {
			UpdateCastlePass(MissionManager.GetCastlePassToday());	
		}

		private void UpdateCastlePass(CastlePassSave argPassSave) {
            // Updates are dropped while the button is hidden. OnEnable calls Initialize again, so
            // the button catches up once it is shown.
            if(gameObject.activeInHierarchy == false) {
                return;
            }

            // Each failed check below hides the whole root instead of showing partial numbers.
            if (NUserManager.isInitialized.value == false ||
                TutorialManager.isFinished == false)
            {
				m_objRoot.SafeSetActive(false);
				return;
			}

            if(argPassSave == null) {
                m_objRoot.SafeSetActive(false);
                return;
            }

			PassMissionData a_passData = CastlePassSave.missionData;
			if(a_passData == null) {
				m_objRoot.SafeSetActive(false);
				return;
			}

			m_objRoot.SafeSetActive(true);

			if(m_txtStep != null) {
				m_txtStep.text = a_passData.passNumber.ToString();
			}
			
			if(m_sliderStep != null) {
				m_sliderStep.minValue = 0.0f;
				m_sliderStep.maxValue = argPassSave.goalCount;
				// Progress is clamped to the goal, so a save reporting 12 of 10 shows 10 of 10.
				m_sliderStep.value = Mathf.Min(argPassSave.goalProgress, argPassSave.goalCount);
			}

			bool indicator = false;
			// Steps before the current one are finished, so passNumber 5 gives 4. With
			// rewardedCountFree at 3, the free track has an unclaimed reward and the indicator
			// lights.
			int a_iRewardStep = a_passData.passNumber - 1;
			if(a_iRewardStep > argPassSave.rewardedCountFree) {
				indicator = true;
			}
			// The paid track counts only when the pass is bought, and it is compared with its own
			// rewarded counter.
			if(argPassSave.passEnabled && a_iRewardStep > argPassSave.rewardedCountPass) {
				indicator = true;
			}
			m_objIndicator.SafeSetActive(indicator);
		}

		// Events
		public void OnClick() {
			UICastlePass.RequestOpen();
		}

		private void OnUserInitialize(bool argSuccess) {
			if(argSuccess == false) {
				return;
			}
			Initialize();
		}

		private void OnCastlePassChanged(CastlePassSave argPassSave) {
			UpdateCastlePass(argPassSave);
		}

		private void OnEnable() {
			Initialize();
		}

		private void OnDestroy() {
			MissionSave<CastlePassSave>.onChanged.Delete(OnCastlePassChanged);
            NUserManager.isInitialized.DelObserver(OnUserInitialize);
		}

		/// <summary>
		/// Both listeners registered here are removed in OnDestroy.
		/// </summary>
		private void Start () {
			MissionSave<CastlePassSave>.onChanged.Add(OnCastlePassChanged);
            NUserManager.isInitialized.AddObserver((OnUserInitialize), true);
        }

	}
}
