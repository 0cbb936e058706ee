/*
 * Runs the in-game HUD. Stage objects are shown while a stage runs and hidden on exit, with the
 * stage number refreshed. A skill range guide follows the indicator's input flag, and pause is
 * ignored out of battle. When a map change starts, the blur material's _Size is animated up to
 * m_fBlurValue over the given duration. When the new map type arrives, _Size animates back to zero
 * over one second and the blur object is hidden.
 */
using ObvaTro;
using ObvaTro.EncryptType;
using static ObvaTro.EventEx;
using ObvaTro.ObservableType;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using WebSocketSharp;

namespace FenbeTia {

	public class UIIngameHUD : MonoBehaviour {

		[SerializeField]
		private GameObject[] m_inStageObjects;

		[SerializeField]
		private Text m_txtStage;

		[SerializeField]
		private GameObject m_objSkillRangeGuide;

		#region BLUR_EFFECT
		[Header("RESOURCES")]

		[SerializeField]
		private GameObject m_objBlur;

		[SerializeField]
		private Material m_matBlur;

		const string customProperty = "_Size";

		/// <summary>
		/// The running blur coroutine or null. The coroutine clears it at its end and StopBlurAnim
		/// clears it too, so at most one animation runs.
		/// </summary>
		Coroutine m_coBlur;

		[Header("SETTINGS")]
		[SerializeField, Range(0.0f, 20.0f)]
		float m_fBlurValue = 5.0f;

		#endregion

		private void SetStageNo(int argStageNo) {
			if (m_txtStage == null) { return; }
			m_txtStage.SetStageText(argStageNo);
		}

		public void OnClickPause() {
			if (NGameController.IsOutOfBattle) { return; }
			UIPause.RequestOpen();
		}

		void OnUserInitialized(bool argSuccess) {
			if (argSuccess) {
				SetStageNo(NUserManager.currentStage);
			}
		}

		void OnStartStage(IStageData argStage, int argStageNo) {
			// 인게임일 경우 보여줄 것들 보여줌
			m_inStageObjects.SetActiveAll(true);
		}

		void OnExitStage(IStageData argStage) {
			// 인게임이 아닐 경우 보여줄 것들 감춤
			m_inStageObjects.SetActiveAll(false);
			SetStageNo(NUserManager.currentStage);
		}

		void OnSkillRangeIndicator(bool argIsInput) {
			m_objSkillRangeGuide.SafeSetActive(argIsInput);
		}

		void OnMapChangeStarted(NMapType argMapType, float argDuration) {
			BlurInAnim(argDuration);
		}
		void OnMapType(MAP_TYPE argMapType, NMapSetInstance argMapInstance) {
			BlurOutAnim(1.0f);
		}

		void OnDestroy() {
			NUserManager.isInitialized.DelObserver(OnUserInitialized);
			NGameController.onStartStage.Delete(OnStartStage);
			NGameController.onExitStage.Delete(OnExitStage);
			NSkillRangeIndicator.isStartInput.DelObserver(OnSkillRangeIndicator);
			NMapSettings.onMapChangeStarted.Delete(OnMapChangeStarted);
			NMapSettings.onMapType.Delete(OnMapType);
		}

		void Start() {
			NUserManager.isInitialized.AddObserver(OnUserInitialized);
			NGameController.onStartStage.Add(OnStartStage);
			NGameController.onExitStage.Add(OnExitStage);
			NSkillRangeIndicator.isStartInput.AddObserver(OnSkillRangeIndicator);
			NMapSettings.onMapChangeStarted.Add(OnMapChangeStarted);
			NMapSettings.onMapType.Add(OnMapType);

			// Passing null runs the exit path, which hides the in-stage objects and shows the
			// current stage before any stage has started.
			OnExitStage(null);
			StopBlurAnim();
		}

		#region BLUR_ANIMATION

		private IEnumerator CoBlur(float argDuration, float argDestValue) {

			if (m_matBlur == null) { yield break; }
			m_objBlur.SafeSetActive(true);

			// Starting from the material's current value lets a blur-out that interrupts a blur-in
			// fade from wherever it had reached.
			float fStartBlurValue = m_matBlur.GetFloat(customProperty);

			float fDiffValue = argDestValue - fStartBlurValue;
			float fStartTime = Time.time;
			float fEndTime = fStartTime + argDuration;
			float fCurTime = fStartTime;

			// A zero or negative duration skips the loop and sets the target at once; otherwise
			// each frame is sampled only after yielding.
			while (fCurTime < fEndTime) {
				yield return null;
				fCurTime = Time.time;
				float fValue = fStartBlurValue + fDiffValue * FloatExtensions.GetProgress(fCurTime, fStartTime, fEndTime);
				m_matBlur.SetFloat(customProperty, fValue);
			}
			// The exact target is written after the loop, whatever the last frame's sampled value
			// was.
			m_matBlur.SetFloat(customProperty, argDestValue);
			// Only a fade down to zero or below hides the blur object.
			if (argDestValue <= 0) {
				m_objBlur.SafeSetActive(false);
			}
			m_coBlur = null;
		}

		void StopBlurAnim() {
			m_objBlur.SafeSetActive(false);
			if (m_coBlur != null) {
				StopCoroutine(m_coBlur);
				m_coBlur = null;
			}
		}

		void BlurInAnim(float argDuration) {
			StopBlurAnim();
			m_coBlur = StartCoroutine(CoBlur(argDuration, m_fBlurValue));
		}
		void BlurOutAnim(float argDuration) {
			StopBlurAnim();
			m_coBlur = StartCoroutine(CoBlur(argDuration, 0.0f));
		}

		#endregion
	}
}
