/*
 * Screen-saver overlay driven by NUserManager.isScreenSave. It opens when that flag turns true and
 * closes when it turns false or when auto-play is switched off. While open, sound is put under
 * manual setting, and dragging a slider to its maximum clears the flag to unlock. A RectTransform
 * also wanders between random points, resting m_fStayDuration seconds and gliding for
 * m_fMoveDuration seconds each time. Close and CloseSilently both restore the sound setting.
 */
using ObvaTro;
using UnityEngine;
using UnityEngine.UI;

namespace FenbeTia
{
    public class UIScreenSaver : ObvaTro.UIPopupBase
    {
        [SerializeField] private Text             m_txtStage = null;
        [SerializeField] private Slider         m_sliderUnlock = null;
        /// <summary>
        /// Slider units per second that the unlock slider drifts back toward 0 while no input is
        /// given.
        /// </summary>
        [SerializeField] private float m_fSliderReturnSpeed = 2f;

        [Header("81_Prefab: ScreenSaverUI")]
        [SerializeField] private Vector2     m_posRange        = Vector2.zero;
        [SerializeField] private float      m_fStayDuration    = 10f;
        [SerializeField] private float       m_fMoveDuration   = 2f;
        [SerializeField] private RectTransform m_tranMoveObject = null;

        private Vector2 PickPosition()
        {
            float fX = UnityEngine.Random.Range(-m_posRange.x, m_posRange.x);
            float fY = UnityEngine.Random.Range(-m_posRange.y, m_posRange.y);
            return new Vector2(fX, fY);
        }

        private bool m_bMoving = false;
        /// <summary>
        /// While waiting, this holds the time the next move begins. While moving, it holds the time
        /// the current move began, which Update uses for interpolation.
        /// </summary>
        private float m_fNextMoveStartTime = 0;
        private Vector2 m_posStart = Vector2.zero;
        private Vector2 m_posEnd = Vector2.zero;

        public override void Open(ObvaTro.EventEx.On onClose = null)
        {
            base.Open(onClose);
            if (m_sliderUnlock != null)
                m_sliderUnlock.value = 0;

            if (m_tranMoveObject != null)
            {
                // Each opening restarts from the centre with a full wait before the first move.
                m_posStart = Vector2.zero;
                m_tranMoveObject.anchoredPosition = m_posStart;
            }

            m_bMoving = false;
            m_fNextMoveStartTime = Time.time + m_fStayDuration;

            ObvaTro.SoundObjectBase.ManualSetting(false);
        }

        public override void Close()
        {
            base.Close();
            ObvaTro.SoundObjectBase.RestoreSetting();
        }

        public override void CloseSilently()
        {
            base.CloseSilently();
            ObvaTro.SoundObjectBase.RestoreSetting();
        }

        private void OnStartStage(IStageData argStageData, int argStageNo)
        {
            if (m_txtStage != null)
                m_txtStage.SetLocalizedTextFormat(argStageNo.ToString(), "웨이브 {0}");
        }

        public void OnSliderValue(float argValue)
        {
            // Reaching maxValue clears the flag instead of closing directly; the OnScreenSave
            // observer then closes the overlay.
            if (m_sliderUnlock != null && m_sliderUnlock.maxValue <= argValue)
                NUserManager.SetScreenSave(false);
        }

        private void OnScreenSave(ObvaTro.ObservableType.ObEncBool argOn)
        {
            bool bOn = argOn;
            if (bOn == true)
                Open();
            else
                Close();
        }

        private void OnAutoPlay(ObvaTro.ObservableType.ObEncBool argIsAuto)
        {
            bool bIsAuto = argIsAuto;
            if (bIsAuto == false)
                Close();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            NUserManager.isScreenSave.DelObserver(OnScreenSave);
            NUserManager.isAutoPlay.DelObserver(OnAutoPlay);
            NGameController.onStartStage.Delete(OnStartStage);
        }

        private void Start()
        {
            NUserManager.isScreenSave.AddObserver(OnScreenSave, true);
            NUserManager.isAutoPlay.AddObserver(OnAutoPlay, true);
            NGameController.onStartStage.Add(OnStartStage);

            CloseSilently();
        }

        private void Update()
        {
            if (isOpend == false)
                return;

            if (m_sliderUnlock != null)
            {
                float fValue = m_sliderUnlock.value;
                // Example: at speed 2, a value of 0.5 reaches 0 after 0.25 s of no input.
                // Mathf.Max keeps it from going negative.
                if (fValue > 0 && NUserManager.isInputAny == false)
                    m_sliderUnlock.value = Mathf.Max(0, fValue - Time.deltaTime * m_fSliderReturnSpeed);
            }

            if (m_tranMoveObject != null)
            {
                float fTime = Time.time;

                // 이동중
                if (m_bMoving == true)
                {
                    // A non-positive duration is replaced by 1 in the field itself, so later
                    // frames skip this branch.
                    if (m_fMoveDuration <= 0) m_fMoveDuration = 1;
                    // Example: with a move begun at t = 10 and a duration of 2, t = 11 gives alpha
                    // 0.5, the midpoint. Once alpha passes 1 the object snaps to the end point and
                    // the next move is scheduled at now plus the stay duration.
                    float fAlpha = fTime - m_fNextMoveStartTime;
                    if (m_fMoveDuration > 0)
                        fAlpha /= m_fMoveDuration;

                    Vector2 posNow = Vector2.zero;
                    if (fAlpha > 1)
                    {
                        posNow = m_posEnd;
                        m_bMoving = false;
                        m_fNextMoveStartTime = fTime + m_fStayDuration;
                    }
                    else
                    {
                        posNow = Vector2.Lerp(m_posStart, m_posEnd, fAlpha);
                    }

                    m_tranMoveObject.anchoredPosition = posNow;
                }
                // 대기중
                else if (m_fNextMoveStartTime < fTime)
                {
                    // Starting from the current position lets each move continue from where the
                    // last one ended.
                    m_posStart = m_tranMoveObject.anchoredPosition;
                    m_posEnd = PickPosition();

                    m_bMoving = true;
                }
            }
        }
    }
}
