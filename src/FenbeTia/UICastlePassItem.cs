/*
 * Renders one row of the castle pass popup: the step number, progress sliders, and a free and a
 * paid reward, each drawn by a PassReward block. Initialize stores the mission and draws the row.
 * OnCurrentStage redraws both rewards for the player's current stage. UpdatePassSave places the
 * row relative to the save's current mission. Each row subscribes to pass and stage changes
 * itself, so rows refresh without the popup.
 */
using ObvaTro;
using ObvaTro.ObservableType;

using UnityEngine;
using UnityEngine.UI;

namespace FenbeTia {
	[System.Serializable]
	public struct PassReward {
		[SerializeField]
		private UIDialogRewardItem m_uiReward;

		[SerializeField]
		private Image m_imgRewardIcon;

		[SerializeField]
		private Text m_txtRewardName;

		[SerializeField]
		private Text m_txtRewardAmount;

		[SerializeField]
		private GameObject m_objReadyReward;

		[SerializeField]
		private GameObject m_objRewarded;

		/// <summary>
		/// Only currency and equipment rewards are drawn. Any other type leaves the block as it
		/// was.
		/// </summary>
		public void Initialize(RewardData argRewardData) {
			if(argRewardData.type == REWARD_TYPE.CURRENCY) {
				CurrencyAmount a_amount = argRewardData.currencyReward;
				m_uiReward.Initialize(a_amount);
				if(m_txtRewardName != null) {
					m_txtRewardName.SetLocalizedText(a_amount.type.GetName());
				}
			} 
			else if(argRewardData.type == REWARD_TYPE.EQUIP_ITEM) {
				m_uiReward.Initialize(argRewardData.equipItemReward);
				if(m_txtRewardAmount != null) {
					m_txtRewardAmount.text = string.Empty;
				}
			}			
		}

		/// <summary>
		/// Each part is set only when its value is usable (a non-empty name or icon, or an amount
		/// above zero). Otherwise the part keeps what it showed before.
		/// </summary>
		public void Initialize(string argName, string argIcon, double argAmount) {
			if(m_imgRewardIcon != null && string.IsNullOrEmpty(argIcon) == false) {
				m_imgRewardIcon.sprite = NResourceManager.LoadSprite(ResourceCategoryType.IconReward, argIcon);
			}
			if(m_txtRewardName != null && string.IsNullOrEmpty(argName) == false) {
				m_txtRewardName.SetLocalizedText(argName);
			}
			if(m_txtRewardAmount != null && argAmount > 0.0) {
				m_txtRewardAmount.text = argAmount.ToString();
			}			
		}

		/// <summary>
		/// COMPLETE shows the ready marker, REWARDED shows the rewarded marker, and any other state
		/// hides both.
		/// </summary>
		public void SetState(MissionSave<CastlePassSave>.STATE argState) {
			m_objReadyReward.SafeSetActive(argState == MissionSave<CastlePassSave>.STATE.COMPLETE);
			m_objRewarded.SafeSetActive(argState == MissionSave<CastlePassSave>.STATE.REWARDED);
		}
	}

	public class UICastlePassItem : MonoBehaviour {
		[SerializeField]
		private Text m_txtStep = null;

		[SerializeField]
		private Slider[] m_sliderSteps = null;

		[SerializeField]
		private GameObject m_objActive = null;

		[SerializeField]
		private GameObject m_objInactive = null;

		[SerializeField]
		private GameObject m_objComplete = null;

		[SerializeField]
		private PassReward m_uiRewardFree = new PassReward();

		[SerializeField]
		private PassReward m_uiRewardPass = new PassReward();

		private int m_iPassID = 0;
		private PassMissionData m_missionData = null;

		public void Initialize(PassMissionData argPassData, CastlePassSave argSave) {
			if(argPassData == null) {
				return;
			}
			m_iPassID = argPassData.Id;
			m_missionData = argPassData;
			if(m_txtStep != null) {
				m_txtStep.text = argPassData.passNumber.ToString();
			}

			// The paid block first gets its display name, icon and amount. OnCurrentStage then
			// initializes both blocks from the stage-based rewards.
			m_uiRewardPass.Initialize(argPassData.passName, argPassData.passIcon, argPassData.passShowAmount);
			OnCurrentStage(NUserManager.currentStage);

			UpdatePassSave(argSave);
		}

		private void UpdatePassSave(CastlePassSave argSave) {
			// The defaults describe a step not yet reached: a slider at 0 of 1, both rewards NONE
			// and the inactive object shown. A null save, or a save on a smaller missionID, keeps
			// them.
			bool a_activeStep = true;
			bool a_isCompleted = false;
			int a_iProgress = 0;
			int a_iCount = 1;
			MissionSave<CastlePassSave>.STATE a_freeReward = MissionSave<CastlePassSave>.STATE.NONE;
			MissionSave<CastlePassSave>.STATE a_passReward = MissionSave<CastlePassSave>.STATE.NONE;
			if(argSave != null) {
				// A larger missionID counts as a later step. For row 105, a save at 107, or a save
				// at 105 with state COMPLETE, marks the row done. A save at 105 still in progress
				// shows its own goal, for example 3 of 10.
				if(argSave.missionID > m_iPassID ||
					(argSave.missionID == m_iPassID && argSave.state == MissionSave<CastlePassSave>.STATE.COMPLETE)) {
					a_activeStep = false;
					a_isCompleted = true;

					// Each track is REWARDED once claimed for this row. Otherwise it is COMPLETE,
					// so its ready marker shows.
					a_freeReward = argSave.IsRewardedFree(m_iPassID) ? MissionSave<CastlePassSave>.STATE.REWARDED : MissionSave<CastlePassSave>.STATE.COMPLETE;

					// The paid track stays NONE unless the pass is bought.
					if(argSave.passEnabled) {
						a_passReward = argSave.IsRewardedPass(m_iPassID) ? MissionSave<CastlePassSave>.STATE.REWARDED : MissionSave<CastlePassSave>.STATE.COMPLETE;
					}

					// Done rows show 1 of 1, a full slider, whatever their goal was.
					a_iProgress = 1;
				} else if(argSave.missionID == m_iPassID) {
					a_activeStep = false;
					a_iProgress = argSave.goalProgress;
					a_iCount = argSave.goalCount;
				}
			}
			m_uiRewardFree.SetState(a_freeReward);
			m_uiRewardPass.SetState(a_passReward);


			// steps
			if(m_sliderSteps != null) {
				int a_iProgress2 = Mathf.Min(a_iProgress, a_iCount);
				int a_iLength = m_sliderSteps.Length;
				for(int i = 0; i < a_iLength; i++) {
					if(m_sliderSteps[i] == null) {
						continue;
					}
					m_sliderSteps[i].minValue = 0.0f;
					m_sliderSteps[i].maxValue = a_iCount;
					m_sliderSteps[i].value = a_iProgress2;
				}				
			}

			m_objComplete.SafeSetActive(a_isCompleted);
			// a_activeStep true means the row is ahead of the current mission, so m_objInactive
			// shows. Reached rows show m_objActive instead.
			m_objActive.SafeSetActive(a_activeStep == false);
			m_objInactive.SafeSetActive(a_activeStep);
		}

		// Events
		public void OnClickRewardFree() {
			// The true argument marks the free-track request; the paid button passes false.
			MissionManager.RequestCastlePassReward(m_iPassID, true);
		}

		public void OnClickRewardPass() {
			MissionManager.RequestCastlePassReward(m_iPassID, false);
		}

        /// <summary>
        /// Tapping the paid area opens the purchase dialog only when a save exists and the pass is
        /// not yet bought.
        /// </summary>
        public void OnClickPassArea()
        {
            var passSave = MissionManager.castlePassSave;
            if (passSave == null)
                return;

            if (passSave.passEnabled)
                return;

            UIDialogBuyConfirm.RequestOpen(99001100);
        }

		private void OnCastlePassChanged(CastlePassSave argPassSave) {			
			// Null saves are ignored, leaving the row as last drawn.
			if(argPassSave == null) {
				return;
			}
			UpdatePassSave(argPassSave);
		}

		private void OnCurrentStage(ObEncInt argStage) {
			int a_iStage = argStage;
			// Nothing is drawn until Initialize has stored the mission data.
			if(m_missionData != null) {
				m_uiRewardFree.Initialize(m_missionData.rewardFree.GetLevelRewards(a_iStage));
				m_uiRewardPass.Initialize(m_missionData.rewardPass.GetLevelRewards(a_iStage));
			}
		}

		private void OnDestroy() {
			MissionSave<CastlePassSave>.onChanged.Delete(OnCastlePassChanged);
			NUserManager.currentStage.DelObserver(OnCurrentStage);
		}

		private void Start () {
			MissionSave<CastlePassSave>.onChanged.Add(OnCastlePassChanged);
			NUserManager.currentStage.AddObserver(OnCurrentStage, true);
		}
	}
}
