/*
 * Options popup that mirrors and edits global settings: sound, music, shadow, effects, frame rate,
 * language and cloud sign-in. Click handlers write straight to the shared settings. The On*
 * handlers subscribed in Start push the resulting values back into the switches, selector and
 * texts, so the controls stay in step however a setting is changed. Start registers every handler,
 * syncs once, then closes the popup silently. The handlers stay registered while the popup is
 * hidden and are removed only in OnDestroy.
 */
using ObvaTro;
using Syleto.Obnenor;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Michsky.UI.Frost;
using Michsky.UI.ModernUIPack;

namespace FenbeTia
{
    public class UIOptions : UIPopupGlobal<UIOptions>
    {
        /// <summary>
        /// Selectable frame rates, indexed the same way as the selector's entries. OnFrameRate
        /// assumes ascending order.
        /// </summary>
        [SerializeField] private int[]      m_iFrameRates   = new int[] { 30, 40, 60 };

        [SerializeField] private Text       m_txtCloudID    = null;
        [SerializeField] private GameObject m_objCloudSignIn = null;
        [SerializeField] private GameObject m_objCloudSignOut = null;

        [SerializeField] private SwitchManager m_togSound   = null;
        [SerializeField] private SwitchManager m_togMusic   = null;
        [SerializeField] private SwitchManager m_togShadow  = null;
        [SerializeField] private SwitchManager m_togEffect  = null;
        [SerializeField] private HorizontalSelector m_togFrame = null;
        [SerializeField] private Text       m_txtLanguage   = null;

        [SerializeField] private RectTransform m_rtContents = null;

        //==============================================
        // public member functions
        public override void Open(EventEx.On onClose = null)
        {
            base.Open(onClose);
            // Each open resets the contents' vertical anchored position to 0 and keeps the
            // horizontal one.
            if (m_rtContents != null)
                m_rtContents.anchoredPosition =
                    new Vector2(m_rtContents.anchoredPosition.x, 0);
        }

        //==============================================
        // private member functions
        private void OnSound(bool bOn)                                  { if (m_togSound != null) m_togSound.SetToggle(bOn); }
        private void OnMusic(bool bOn)                                  { if (m_togMusic != null) m_togMusic.SetToggle(bOn); }
        private void OnShadow(bool bOn)                                 { if (m_togShadow != null) m_togShadow.SetToggle(bOn); }
        private void OnEffect(bool bOn)                                 { if (m_togEffect != null) m_togEffect.SetToggle(bOn); }

        /// <summary>
        /// Maps an actual rate to the first entry at or above it. With the default {30, 40, 60}, a
        /// rate of 45 gives index 2 (60). A rate of 90 matches nothing and falls back to index 0
        /// (30).
        /// </summary>
        private void OnFrameRate(int iFrameRate)
        {
            int iIdx = 0;
            if (m_iFrameRates != null)
            {
                for (int i = 0, iMax = m_iFrameRates.Length; i < iMax; i++)
                {
                    if (m_iFrameRates[i] >= iFrameRate)
                    {
                        iIdx = i;
                        break;
                    }
                }
            }
            if (m_togFrame != null)
                m_togFrame.SetIndex(iIdx);
        }

        // 사운드
        public void OnClickSound() => SoundObjectBase.SetOn(SoundObjectBase.TYPE.SOUNDS, !SoundObjectBase.IsOn(SoundObjectBase.TYPE.SOUNDS));
        /// <summary>
        /// The parameterless versions flip the current state. The bool overloads set it explicitly,
        /// for controls that report their new value.
        /// </summary>
        public void OnClickMusic() => SoundObjectBase.SetOn(SoundObjectBase.TYPE.MUSIC, !SoundObjectBase.IsOn(SoundObjectBase.TYPE.MUSIC));

        public void OnClickSound(bool argOn) => SoundObjectBase.SetOn(SoundObjectBase.TYPE.SOUNDS, argOn);
        public void OnClickMusic(bool argOn) => SoundObjectBase.SetOn(SoundObjectBase.TYPE.MUSIC, argOn);

        /// <summary>
        /// These write through the observable Value, so OnShadow and OnEffect then refresh the
        /// switches.
        /// </summary>
        public void OnClickShadow() => UnitObjectManager.isUseShadow.Value = !UnitObjectManager.isUseShadow.Value;
        public void OnClickEffect() => NUserManager.optUseEffects.Value = !NUserManager.optUseEffects.Value;

        public void OnClickShadow(bool argOn) => UnitObjectManager.isUseShadow.Value = argOn;
        public void OnClickEffect(bool argOn) => NUserManager.optUseEffects.Value = argOn;

        // 저장
        public virtual void OnClickSave()
        {
            if (FirebaseConfig.IsBlackList(ObnenorSDKManager.PlayerID) == true)
                return;
        }
        // 불러오기
        public virtual void OnClickLoad()
        {
        }

        public void OnClickLanguage()
        {
            UIPopupLanguage.RequestOpen();
        }

        /// <summary>
        /// Steps back one entry with wrap-around. From index 0, -1 becomes Length - 1, so with
        /// three rates it selects 60. Only currentFrameRate is written here; the selector moves
        /// when OnFrameRate handles that change.
        /// </summary>
        public void OnClickFrameRatePrev()
        {
            if (m_iFrameRates == null)
                return;

            // Without a selector, the calculation starts from index 0.
            int iIndex = (m_togFrame != null) ? m_togFrame.currentIndex - 1 : 0;

            if (iIndex < 0)
            {
                if (m_iFrameRates.Length > 0)
                    iIndex = m_iFrameRates.Length - 1;
                else
                    iIndex = 0;
            }

            FrameRateManager.currentFrameRate.Value =
                m_iFrameRates.SafeGetAt(iIndex, 0);
        }

        public void OnClickFrameRateNext()
        {
            if (m_iFrameRates == null)
                return;

            // Steps forward with wrap-around. Past the last index (2 of 3 entries) it returns to
            // 0, the lowest rate.
            int iIndex = (m_togFrame != null) ? m_togFrame.currentIndex + 1 : 0;

            if (iIndex >= m_iFrameRates.Length)
                iIndex = 0;

            FrameRateManager.currentFrameRate.Value =
                m_iFrameRates.SafeGetAt(iIndex, 0);
        }

        public void OnClickPrologue()
        {
            // The prologue prefab is loaded from Resources on every click and instantiated under
            // this popup's transform. If the prefab is missing, nothing happens.
            var prefab = Resources.Load<UIPrologue>("prefabs/Prologue");
            if (prefab != null)
            {
                UIPrologue.Instantiate(prefab, transform);
            }
        }

        public virtual void OnClickCoupon()
        {
            UICoupon.RequestOpen();
        }

        public void OnClickCloudIDCopy()
        {
            // Unity's IMGUI TextEditor is used only to put PlayerID on the system clipboard, by
            // selecting all of its text and copying.
            TextEditor textEditor = new TextEditor();
            textEditor.text = ObnenorSDKManager.PlayerID;
            textEditor.SelectAll();
            textEditor.Copy();
        }

        public void OnClickLogin()
        {
            ObnenorSDKManager.LogIn();
        }
        public void OnClickCS()
        {
            UIPopupOk.RequestOpen("客服中心", "客服电话：021-55500000");
        }

        /// <summary>
        /// When signed in, shows the player ID and the sign-in group. Otherwise it shows a
        /// localized prompt formatted with the service name, plus the sign-out group.
        /// </summary>
        private void OnSignedInChanged(bool bSignedIn)
        {
            string szText = string.Empty;
            if (bSignedIn == true)
                szText = ObnenorSDKManager.PlayerID;
            else
                szText = string.Format(StringLocalizer.GetLocalizedString("TXT_NEED_CLOUD_LOGIN"), ObnenorSDKManager.ServiceName);

            if (m_txtCloudID != null)
                m_txtCloudID.text = szText;

            m_objCloudSignIn.SafeSetActive(bSignedIn);
            m_objCloudSignOut.SafeSetActive(!bSignedIn);
        }

        private void OnChangedLanguage(StringLocalizer.LANGUAGE newLanguage)
        {
            if (m_txtLanguage != null)
                m_txtLanguage.text = StringLocalizer.GetLanguageName(newLanguage);
            // The player ID does not depend on language, so only the sign-out prompt is rebuilt,
            // using the same text as OnSignedInChanged.
            if (m_txtCloudID != null && ObnenorSDKManager.IsSignedIn == false)
                m_txtCloudID.text = string.Format(StringLocalizer.GetLocalizedString("TXT_NEED_CLOUD_LOGIN"), ObnenorSDKManager.ServiceName);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Removes each handler that Start registered.
            ObnenorSDKManager.OnSignedInChanged -= OnSignedInChanged;

            SoundObjectBase.DelObserver(SoundObjectBase.TYPE.SOUNDS, OnSound);
            SoundObjectBase.DelObserver(SoundObjectBase.TYPE.MUSIC, OnMusic);
            UnitObjectManager.isUseShadow.Unsubscribe(OnShadow);
            NUserManager.optUseEffects.Unsubscribe(OnEffect);

            FrameRateManager.currentFrameRate.Unsubscribe(OnFrameRate);

            StringLocalizer.onLanguage.Delete(OnChangedLanguage);
        }

        protected override void Awake()
        {
            base.Awake();
        }

        protected virtual void Start()
        {
            ObnenorSDKManager.OnSignedInChanged += OnSignedInChanged;
            // Adding to a C# event does not report the current state, so that state is applied
            // once by a direct call.
            OnSignedInChanged(ObnenorSDKManager.IsSignedIn);

            // Sound and music are synced by explicit calls before their observers are added. The
            // other settings pass true as the second Subscribe argument instead.
            OnSound(SoundObjectBase.IsOn(SoundObjectBase.TYPE.SOUNDS));
            OnMusic(SoundObjectBase.IsOn(SoundObjectBase.TYPE.MUSIC));

            SoundObjectBase.AddObserver(SoundObjectBase.TYPE.SOUNDS, OnSound);
            SoundObjectBase.AddObserver(SoundObjectBase.TYPE.MUSIC, OnMusic);
            UnitObjectManager.isUseShadow.Subscribe(OnShadow, true);
            NUserManager.optUseEffects.Subscribe(OnEffect, true);

            FrameRateManager.currentFrameRate.Subscribe(OnFrameRate, true);

            StringLocalizer.onLanguage.Add(OnChangedLanguage);
            // Applies the current language once, just as the sign-in state is applied above.
            OnChangedLanguage(StringLocalizer.currentLanguage);

            // The popup starts hidden once every handler is wired.
            CloseSilently();
        }

        private void Update()
        {
        }
    }
}
