/*
 * A popup for automatic play. It shows the remaining auto-play time and whether auto play is
 * running. After a battle ends with auto play on, it counts down a start delay and then requests
 * the next stage. Open chooses between starting that countdown, exiting the stage, or simply
 * showing the popup. Update drives the countdown from m_fAutoStartTime, where 0 means no countdown
 * is running. Handlers subscribed in Start, and removed in OnDestroy, close the popup when the
 * battle finishes or the stage exits, reopen it when time is added, and cancel the countdown when
 * auto play stops.
 */
using UnityEngine;
using UnityEngine.UI;
using ObvaTro;
using ObvaTro.ObservableType;

namespace FenbeTia
{
public class UIAutoPlay : UIPopupGlobal<UIAutoPlay>
{
    [SerializeField] UITextResize m_txtRemainTime;
    [SerializeField] GameObject   m_objPlaying;
    [SerializeField] GameObject   m_objNotPlaying;
    [SerializeField] Image        m_imgStartGauge;
    [SerializeField] Text         m_txtStartDelay;
    [SerializeField] GameObject   m_objWaiting;
    /// <summary>
    /// Unscaled time at which the next stage is requested; 0 means no countdown.
    /// </summary>
    float                         m_fAutoStartTime;
    [SerializeField] float        m_fStartDelay = 3f;

    public override void Open(EventEx.On onClose = null)
        {
        if (NGameController.GameState == GameState.BattleFinished) {
            if (NUserManager.isAutoPlay == true && NGameController.isNormalStage == true) {
                // Unscaled time keeps the countdown running even when the time scale is changed;
                // with the default delay of 3, the next stage is requested 3 real seconds later.
                m_fAutoStartTime = Time.unscaledTime + m_fStartDelay;
                m_objWaiting.SafeSetActive(true);
            }
            else {
                // A finished battle without auto play on a normal stage leaves the stage, and the
                // popup is not opened.
                NGameController.ReqExitStage();
                return;
            }
        }
        else {
            m_fAutoStartTime = 0f;
            m_objWaiting.SafeSetActive(false);
        }

        base.Open(onClose);
        }

    public void CloseNow()
        {
        if (NGameController.IsBattleFinished == true && NUserManager.isAutoPlay == true) {
            // Setting the target to now makes the next Update see no time left, so it requests the
            // next stage at once instead of closing.
            m_fAutoStartTime = Time.unscaledTime;
        }
        else {
            ReqClose();
        }
        }

    //--------------------
    //  UI Callback function
    //--------------------
    public void OnClickStartAutoPlay()
        {
        NUserManager.StartAutoPlay();
        ReqClose();
        }
    public void OnClickStopAutoPlay()
        {
        NUserManager.StopAutoPlay();
        }

    void OnRemainSeconds(ObInt argRemainSec)
        {
        int remainSec = argRemainSec;
        // At 0 or below, the text keeps its last value.
        if (remainSec > 0 && m_txtRemainTime != null) {
            m_txtRemainTime.SetText(remainSec.RemainSecondsToString(TimeFormat.GetFullFormat()));
        }
        }
    void OnAutoPlaying(ObEncBool argAutoPlay)
        {
        bool bVal = argAutoPlay;
        m_objPlaying.SafeSetActive(bVal);
        m_objNotPlaying.SafeSetActive(!bVal);

        if (bVal == false) {
            // 결과 대기 도중에 종료가 되었다면..
            m_fAutoStartTime = 0f;
            if (NGameController.IsBattleFinished == true) {
                NGameController.ReqExitStage();
            }
            else{
                ReqClose();
            }
        }
        }
    void OnBattleFinished()
        {
        ReqClose();
        }

    void OnExitStage(IStageData argStageData)
        {
        ReqClose();
        }

    void OnAddAutoPlayTime(float argDuration)
        {
        if (argDuration <= 0) { return; }
        if (NGameController.IsBattleStarted == true) {
            // Reopens the popup only during a battle; added time outside one is ignored here.
            Open();
        }
        }

    protected override void OnDestroy()
        {
        base.OnDestroy();
        NUserManager.autoPlayRemainTime.DelObserver(OnRemainSeconds);
        NUserManager.isAutoPlay.DelObserver(OnAutoPlaying);
        NUserManager.onAddAutoPlayTime.Delete(OnAddAutoPlayTime);
        NGameController.onBattleFinished.Delete(OnBattleFinished);
        NGameController.onExitStage.Delete(OnExitStage);
        }

    void Start()
        {
        // Event Handler
        NUserManager.autoPlayRemainTime.AddObserver(OnRemainSeconds, true);
        NUserManager.isAutoPlay.AddObserver(OnAutoPlaying, true);
        NUserManager.onAddAutoPlayTime.Add(OnAddAutoPlayTime);
        NGameController.onBattleFinished.Add(OnBattleFinished);
        NGameController.onExitStage.Add(OnExitStage);

        CloseSilently();
        }

    void Update()
        {
        if (m_fAutoStartTime > 0f) {
            float fCurrTime = Time.unscaledTime;
            float remapTime = m_fAutoStartTime - fCurrTime;

            if (m_imgStartGauge != null) {
                // Example: with a 3 second delay and 1.2 seconds left, the gauge fills to 0.4 and
                // the text below shows CeilToInt(1.2) = 2.
                float fRatio = (m_fStartDelay > 0f) ? Mathf.Clamp01( remapTime / m_fStartDelay ) : 0f;
                m_imgStartGauge.fillAmount = fRatio;
            }

            if (m_txtStartDelay != null) {
                m_txtStartDelay.text = Mathf.CeilToInt(remapTime).ToString();
            }

            if (remapTime <= 0f) {
                // Zeroed before the request so that ReqNextStage is called only once per
                // countdown.
                m_fAutoStartTime = 0f;
                NGameController.ReqNextStage();
            }
        }
        }
} // class UIAutoPlay
} // namespace FenbeTia
