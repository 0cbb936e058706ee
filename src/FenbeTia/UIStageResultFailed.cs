/*
 * Defeat popup that opens when a stage fails, closes itself automatically and shows any gold
 * earned after a short delay. What happens after closing depends on the stage kind and the auto
 * play state. Start closes the popup silently and subscribes to the failure event.
 */
using System.Collections;
using ObvaTro;
using UnityEngine;

namespace FenbeTia
{
    public class UIStageResultFailed : UIPopupBase
    {
        [SerializeField] private UICurrencyAmount   m_uiEarnGold;
        [SerializeField] private float              m_fGoldShowDelay = 0.5f;

        // Methods -------------------
        public override void Open(EventEx.On onClose = null)
        {
            base.Open(onClose);

            // The auto close timer starts on every open.
            StartAutoClose();
        }

        public override void Close()
        {
            base.Close();

            // Normal stages open the auto play popup. Otherwise running auto play is stopped, and
            // the stage is exited only when auto play is off.
            if (NGameController.isNormalStage)
                UIPopupGlobal<UIAutoPlay>.RequestOpen();
            else if (NUserManager.isAutoPlay) // 무한모드 자동전투중이면 중지
                NUserManager.StopAutoPlay();
            else
                NGameController.ReqExitStage();
        }

        private IEnumerator CoShowEarnGold(double argEarnGold)
        {
            if (m_uiEarnGold == null)
                yield break ;

            // The gold display is hidden first, so a previous amount doesn't show during the delay
            // or when no gold was earned.
            m_uiEarnGold.gameObject.SetActive(false);

            if (argEarnGold <= 0)
                yield break ;

            // With the default, the gold appears 0.5 s after the coroutine starts.
            yield return new WaitForSeconds(m_fGoldShowDelay);

            m_uiEarnGold.SetAmount(CURRENCY.GOLD, argEarnGold);
            m_uiEarnGold.gameObject.SetActive(true);   
        }

        private void OnStageFailed(IStageData argStage, double argEarnGold)
        {
            Open();
            // The coroutine runs on this popup, so it needs the popup's GameObject to be active
            // once Open has run.
            StartCoroutine(CoShowEarnGold(argEarnGold));

            NSoundManager.ReqPlayEffectSolo("SFX_BattleDefeat");
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            NGameController.onStageFailed.Delete(OnStageFailed);
        }

        // Unity Callbacks ---------------------
        private void Start()
        {
            CloseSilently();
            NGameController.onStageFailed.Add(OnStageFailed);
        }
    }
}
