/*
 * A global popup that subscribes to language changes and, when the flag allows, requests its own
 * close on each change.
 */
using UnityEngine;

namespace ObvaTro
{
    public class UIPopupLanguage : UIPopupGlobal< UIPopupLanguage>
    {
        /// <summary>
        /// 언어 변경시 UI 닫기 처리.
        /// </summary>
        [SerializeField]
        private bool    m_bCloseOnLanguageChanged   = true;

        /// <summary>
        /// 언어 변경.
        /// </summary>
        /// <param name="newLanguage"></param>
        private void OnChangedLanguage(StringLocalizer.LANGUAGE newLanguage)
        {
            if( m_bCloseOnLanguageChanged == true)
            {
                ReqClose();
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Unsubscribes so the static event holds no handler of a destroyed popup.
            StringLocalizer.onLanguage.Delete(OnChangedLanguage);
        }

        private void Start()
        {
            StringLocalizer.onLanguage.Add(OnChangedLanguage);

            // Closes at start, after subscribing, so it keeps listening while hidden.
            CloseSilently();
        }
    }
}
