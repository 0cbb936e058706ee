/*
 * Shows the stage label and a bar of the remaining stage time, visible only during a stage. A
 * stage start names the stage from conquest or raid data and shows the object. A stage exit resets
 * the label to the user's current stage number and hides the object. Update recomputes the bar
 * every frame.
 */
using ObvaTro;
using ObvaTro.ObservableType;
using UnityEngine;
using UnityEngine.UI;

namespace FenbeTia
{
    public class UIStageProgress : MonoBehaviour
    {
        [SerializeField] private Text   m_txtStage;
        [SerializeField] private Slider m_sliderProress;

        private void UpdateProgress()
        {
            if (m_sliderProress != null)
            {
                // This is the share of stage time left. For example, tick 3000 of a 12000 length
                // gives 1 - 0.25 = 0.75, and clamping shows 0 once the tick passes the length.
                float percent = 1f - Mathf.Clamp01(NGameController.GameControlTick / (float)NStageManager.stageTickLength);
                m_sliderProress.value = percent;
            }
        }

        private void SetStageName(string argStageName, int argLevel)
        {
            if (m_txtStage == null)
                return;

            // The level is built into the format string, so level 3 gives "{0} (3)".
            m_txtStage.SetLocalizedTextFormat(argStageName, "{0} (" + argLevel.ToString() + ")");
        }

        private void SetStageNo(int argStageNo)
        {
            if (m_txtStage == null)
                return;

            m_txtStage.SetStageText(argStageNo);
        }


        // Events ------------------------
        private void OnUserInitialized(bool argSuccess)
        {
            if (argSuccess)
            {
                SetStageNo(NUserManager.currentStage);
            }
        }

        private void OnStartStage(IStageData argStage, int argStageNo)
        {
            // Only conquest and raid data supply a name. Any other stage type keeps the previous
            // label.
            if (argStage is NConquestData)
                SetStageName(((NConquestData)argStage).name, argStageNo);
            else if (argStage is NRaidData)
                SetStageName(((NRaidData)argStage).name, argStageNo);

            // The handlers are registered on shared events and still run while this object is
            // inactive. Only Update pauses.
            gameObject.SetActive(true);
        }

        private void OnExitStage(IStageData argStage)
        {
            SetStageNo(NUserManager.currentStage);
            gameObject.SetActive(false);
        }

        /// <summary> Param[1] Tick时间 (Ms) </summary>
        private void OnStageTickLength(ObInt argTick)
        {
        }

        private void OnDestroy()
        {
            NUserManager.isInitialized.DelObserver(OnUserInitialized);
            NGameController.onStartStage.Delete(OnStartStage);
            NGameController.onExitStage.Delete(OnExitStage);
        }

        // Unity Callbacks ------------------------
        private void Start()
        {
            NUserManager.isInitialized.AddObserver(OnUserInitialized, true);
            NGameController.onStartStage.Add(OnStartStage);
            NGameController.onExitStage.Add(OnExitStage);

            // Hidden outside battle. The subscriptions above remain, so OnStartStage can show the
            // object again.
            if (NGameController.IsOutOfBattle)
                gameObject.SetActive(false);
        }

        private void Update()
        {
            UpdateProgress();
        }
    }

}
