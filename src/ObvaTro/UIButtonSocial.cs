/*
 * Opens a Facebook or Instagram page, trying the native app link first and falling back to the web
 * link. OnClick picks both URL prefixes by the enum value and appends the page ID. The coroutine
 * opens the app link, waits one real-time second and opens the web link only if OnApplicationPause
 * did not report the app going to the background in the meantime.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace ObvaTro
{
    [RequireComponent(typeof(Button))]
    public class UIButtonSocial : MonoBehaviour
    {
        public enum TYPE
        {
            FACEBOOK = 0,
            INSTAGRAM = 1,
        }
        /// <summary>
        /// Both tables are indexed by TYPE's integer value, so their entries must stay in enum
        /// order. SafeGetAt is given string.Empty as its fallback.
        /// </summary>
        static readonly string[] APP_URL =
        {
            "fb://page/",
            "instagram://user?username="
        };
        static readonly string[] WEB_URL =
        {
            "https://facebook.com/",
            "https://www.instagram.com/"
        };

        [SerializeField]
        TYPE m_eType;
        [SerializeField]
        Button m_button;
        [SerializeField]
        string m_szPageID = "YOUR_FACEBOOK_PAGE_ID";

        bool m_bAppLeft;

        // CALLBACK
        //-------------------------------------------------------
        public void OnClick()
        {
            int iIndex = (int)this.m_eType;
            OpenLink(APP_URL.SafeGetAt(iIndex, string.Empty) + this.m_szPageID,
                     WEB_URL.SafeGetAt(iIndex, string.Empty) + this.m_szPageID);
        }

        void OpenLink(string szAppLink, string szWebLink)
        {
            this.StartCoroutine(this.OpenLinkRoutine(szAppLink, szWebLink));
        }

        private IEnumerator OpenLinkRoutine(string szAppLink, string szWebLink)
        {
            // Reset on each click so a pause from an earlier attempt does not block this fallback.
            this.m_bAppLeft = false;
            Application.OpenURL(szAppLink);
            // A real-time wait still ends while Time.timeScale is zero.
            yield return new WaitForSecondsRealtime(1f);

            // If the application was not paused within 1 s, the web link is opened as well.
            if (!this.m_bAppLeft)
            {
                Application.OpenURL(szWebLink);
            }
        }

        private void OnApplicationPause(bool bPaused)
        {
            if (bPaused)
            {
                this.m_bAppLeft = true;
            }
        }


        // RUNTIME_METHODS
        //-------------------------------------------------------
        private void Start()
        {
            if (m_button == null)
            {
                this.m_button = this.GetComponent<Button>();
            }

            this.m_button.onClick.AddListener(this.OnClick);
        }
    }
}
