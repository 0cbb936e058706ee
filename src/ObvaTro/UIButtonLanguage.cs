using UnityEngine;
using UnityEngine.UI;

namespace ObvaTro
{
    /// <summary>
    /// 언어 제어하기 위한 버튼.
    /// </summary>
    public class UIButtonLanguage : MonoBehaviour
    {
        /// <summary>
        /// 언어.
        /// </summary>
        [SerializeField]
        private StringLocalizer.LANGUAGE    m_language      = StringLocalizer.LANGUAGE.KOREAN;
        /// <summary>
        /// 언어 텍스트.
        /// </summary>
        [SerializeField]
        private Text    m_txtLanguage       = null;
        /// <summary>
        /// 언어 선택 배경 이미지.
        /// </summary>
        [SerializeField]
        private Image   m_imgBackground     = null;
        /// <summary>
        /// 언어 선택시 표시 오브젝트.
        /// </summary>
        [SerializeField]
        private GameObject  m_objSelected   = null;

        /// <summary>
        /// 선택 색상.
        /// </summary>
        [SerializeField]
        private Color m_colSelected         = Color.blue;
        /// <summary>
        /// 비선택 색상.
        /// </summary>
        [SerializeField]
        private Color m_colNormal           = Color.gray;

        #region Methods.
        #region UI Events.
        /// <summary>
        /// 언어 변경.
        /// </summary>
        public void OnClick()
        {
            StringLocalizer.currentLanguage = m_language;
        }
        #endregion

        /// <summary>
        /// 언어 변경 시.
        /// </summary>
        /// <param name="newLanguage"></param>
        private void OnChangedLanguage(StringLocalizer.LANGUAGE newLanguage)
        {
            bool bSelected      = false;
            Color colNew        = m_colNormal;

            // Only the button whose language matches becomes selected. Every other button reverts
            // to the normal colour, so each notification sets both states.
            if (m_language == newLanguage)
            {
                bSelected   = true;
                colNew      = m_colSelected;
            }

            if(m_imgBackground != null)
            {
                m_imgBackground.color   = colNew;
            }

            m_objSelected.SafeSetActive(bSelected);
        }

        #region MonoBehaviour.
        /// <summary>
        /// 파괴됨.
        /// </summary>
        private void OnDestroy()
        {
            StringLocalizer.onLanguage.Delete(OnChangedLanguage);
        }

        /// <summary>
        /// 언어 버튼 초기화.
        /// </summary>
        private void Start()
        {
            if (m_txtLanguage != null)
            {
                // The label shows the language's own name, not one localised to the current
                // language. A value out of range gives empty text.
                m_txtLanguage.text  = StringLocalizer.GetLanguageName(m_language);
            }

            // The current state is applied once before subscribing, so the button looks correct
            // before any change is notified.
            OnChangedLanguage(StringLocalizer.currentLanguage);

            // The handler is added in Start and removed in OnDestroy. An object destroyed before
            // its Start still calls Delete for a handler that was never added.
            StringLocalizer.onLanguage.Add(OnChangedLanguage);
        }
        #endregion
        #endregion
    }
}
