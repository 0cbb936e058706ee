using System;
using UnityEngine;
using UnityEngine.UI;

namespace ObvaTro
{
    /// <summary>
    /// 로컬라이의 텍스트 관리.
    /// </summary>
    [RequireComponent(typeof(Text))]
    public class UILocalizedText : MonoBehaviour
    {
        /// <summary>
        /// 언어 식별자.
        /// [참고]
        /// 대표적으로 표시 TID를 
        /// </summary>
        public string   m_textID;

        /// <summary>
        /// 텍스트 컴포넌트.
        /// </summary>
        private Text    m_txtLocalized      = null;

        /// <summary>
        /// 시작 됐는지 (UI 관리시 용이 하기 위해 처리).
        /// </summary>
        private bool    m_isStarted         = false;

        /// <summary>
        /// 원본 폰트.
        /// </summary>
        private Font    m_fontOriginal      = null;

        /// <summary>
        /// 텍스트 출력 포멧.
        /// </summary>
        public string   m_szFormat;

        /// <summary>
        /// 줄바꿈 문자 제거.
        /// </summary>
        public bool     m_bRemoveNewLine     = false;

        /// <summary>
        /// 크기 조절이 필요 여부.
        /// </summary>
        public bool     m_bResize           = false;

        /// <summary>
        /// Set 텍스트 호출 했는지.
        /// </summary>
        private bool    m_bSetText          = false;

        #region Methods.
        /// <summary>
        /// Before Awake has run, for example on an inactive object, this flag stops Awake from
        /// replacing the ID with the Text's current content.
        /// </summary>
        public void SetTextID(string szTextID)
        {
            m_bSetText              = true;

            m_textID                = szTextID;

            // Before Start this call returns early, and Start applies the ID later.
            OnLanguage(StringLocalizer.currentLanguage);
        }

        /// <summary>
        /// 언어 설정 됨.
        /// </summary>
        private void OnLanguage(StringLocalizer.LANGUAGE eCurrentLanguage)
        {
            // The Text reference and the original font are only ready after Start, so earlier
            // updates are skipped and Start applies them again.
            if(m_isStarted == false)
            {
                // 초기화 전에는 처리 하지 않음.
                return;
            }

            // ii. 변경.
            if (string.IsNullOrEmpty(m_szFormat))
            {
                m_txtLocalized.text = StringLocalizer.GetLocalizedString(m_textID);
            }
            else
            {
                // The format is itself a text ID. Its localised string receives the localised
                // m_textID in {0}; for example "Lv. {0}" with "5" shows "Lv. 5". A localised
                // format that uses {1} or higher throws FormatException.
                m_txtLocalized.text = string.Format(StringLocalizer.GetLocalizedString(m_szFormat), StringLocalizer.GetLocalizedString(m_textID));
            }

            if(m_bRemoveNewLine == true)
            {
                // This removes the same sequence that ParseEscape inserts for \n. Other line-break
                // forms stay.
                m_txtLocalized.text = m_txtLocalized.text.Replace(Environment.NewLine, string.Empty);
            }

            // iii. 폰트 변경
            if(StringLocalizer.currentDefaultFont != null)
            {
                // A font set for the language takes priority. Without one, the font captured in
                // Start is restored, which undoes an earlier language font.
                m_txtLocalized.font = StringLocalizer.currentDefaultFont;
            }
            else if(m_txtLocalized.font != m_fontOriginal)
            {
                m_txtLocalized.font = m_fontOriginal;
            }

            // Resizing runs last, once the text and font are final.
            ProcessResize();
        }

        /// <summary>
        /// 텍스트 초기화 (지역 시점에서는 null 상태)
        /// </summary>
        public void Clear()
        {
            // With the ID and format cleared, a later language change shows empty text.
            m_textID            = string.Empty;
            m_szFormat          = string.Empty;

            if(m_txtLocalized != null)
            {
                m_txtLocalized.text = string.Empty;
            }

            ProcessResize();
        }

        private void ProcessResize()
        {
            if (m_bResize == false)
            {
                return;
            }

            // UITextResize is added on demand, only when resizing is enabled.
            UITextResize    compResize  = GetComponent<UITextResize>();
            if(compResize == null)
            {
                compResize  = gameObject.AddComponent<UITextResize>();
            }

            compResize.UpdateSize();
        }
        #endregion

        #region MonoBehaviour.
        /// <summary>
        /// 초기화.
        /// </summary>
        private void Awake()
        {
            if(m_txtLocalized == null)
            {
                m_txtLocalized      = GetComponent<Text>();
            }

            // Without an explicit ID, the authored Text content serves as the key, so scene text
            // can hold the key directly.
            if (m_bSetText == false && string.IsNullOrEmpty(m_textID) == true)
            {
                m_textID            = m_txtLocalized.text;
            }
        }

        /// <summary>
        /// 파괴됨.
        /// </summary>
        private void OnDestroy()
        {
            StringLocalizer.onLanguage.Delete(OnLanguage);
        }

        /// <summary>
        /// 초기화 (Awake()로 하지는 STL의 언어 갱신이 안됨).
        /// </summary>
        private void Start()
        {
            // This is set before OnLanguage so that the call below is not skipped.
            m_isStarted         = true;

            // The font is captured before any language font is applied, so it holds the authored
            // font.
            m_fontOriginal      = m_txtLocalized.font;

            OnLanguage(StringLocalizer.currentLanguage);

            StringLocalizer.onLanguage.Add(OnLanguage);
        }
        #endregion
    }
}
