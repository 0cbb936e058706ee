/*
 * Announces the start of a stage. It shows the stage number, or the localized name for conquest
 * and raid stages, restarts the popup, plays the battle-start sound and closes automatically.
 * Start subscribes to NGameController.onStartStage and hides the popup, and OnDestroy
 * unsubscribes.
 */
using UnityEngine;
using ObvaTro;
using UnityEngine.UI;
using DG.Tweening;

namespace FenbeTia
{
    /// <summary>
    /// 스테이지 입장(시작) 알림창
    /// </summary>
    public class UINoticeStageStart : ObvaTro.UIPopupBase
    {
        [SerializeField] private Text m_txtStageNo = null;

        /// <summary>
        /// Other stage types show the bare number; for example, stage 12 shows "12". Conquest and
        /// raid names are localized here, so the label's text is set directly.
        /// </summary>
        private void OnStartStage(IStageData argStage, int argStageNo)
        {
            // 스테이지 번호
            string szStageTitle = argStageNo.ToString();
            if (argStage is NConquestData)
            {
                szStageTitle = ObvaTro.StringLocalizer.GetLocalizedString(((NConquestData)argStage).name);
            }
            else if (argStage is NRaidData)
            {
                szStageTitle = ObvaTro.StringLocalizer.GetLocalizedString(((NRaidData)argStage).name);
            }
            if (m_txtStageNo != null)
            {
                m_txtStageNo.text = szStageTitle;
            }

            // Restarting through CloseSilently makes the notice replay from the beginning even if
            // it is still showing from the previous stage.
            CloseSilently();
            Open();

            NSoundManager.ReqPlayEffectSolo("SFX_BattleStart");

            StartAutoClose();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            NGameController.onStartStage.Delete(OnStartStage);
        }

        void Start()
        {
            NGameController.onStartStage.Add(OnStartStage);

            CloseSilently();
        }

    }
}
