/*
 * Shows a global yes/no popup with a title and message, and remembers which callback each button
 * hands off when the popup closes. The static RequestOpen packs the title, message and
 * yes-callback into an Info and sends it through the base popup request along with the
 * no-callback. Open fills whichever text fields are assigned and stores both callbacks for the
 * click handlers. Start closes the popup silently, so it begins hidden.
 */
using UnityEngine;

namespace ObvaTro
{
    public class UIPopupYesNo : UIPopupGlobal<UIPopupYesNo, UIPopupYesNo.Info>
    {
        /// <summary>
        /// Read-only bundle of what Open needs; only the constructor sets its fields.
        /// </summary>
        public struct Info
        {
            public Info(string argTitle, string argMessage, EventEx.On argClickYes)
            {
                m_szTitle = argTitle;
                m_szMessage = argMessage;
                m_onYes = argClickYes;
            }

            public string title { get { return m_szTitle; } }
            public string message { get { return m_szMessage; } }
            public EventEx.On onYes { get { return m_onYes; } }

            private string m_szTitle;
            private string m_szMessage;
            private EventEx.On m_onYes;
        }


        [SerializeField]
        protected UnityEngine.UI.Text m_txtTitle;

        [SerializeField]
        protected UnityEngine.UI.Text m_txtMessage;

        protected EventEx.On m_onYes;
        protected EventEx.On m_onNo;


        public static UIPopupYesNo RequestOpen(string argTitle, string argMessage, EventEx.On argClickYes, EventEx.On argClickNo = null)
        {
            return RequestOpen(new Info(argTitle, argMessage, argClickYes), argClickNo);
        }

        public override UIPopupYesNo Open(Info argInfo, EventEx.On onNo = null)
        {
            // The no-callback is not passed to the base; it is kept in m_onNo instead.
            base.Open(argInfo, null);
            
            if (m_txtTitle != null)
            {
                TextEx.SetLocalizedText(m_txtTitle, argInfo.title);
            }
            
            if (m_txtMessage != null)
            {
                TextEx.SetLocalizedText(m_txtMessage, argInfo.message);
            }
            
            m_onYes = argInfo.onYes;
            m_onNo = onNo;
            return this;
        }



        public void OnClickYes()
        {
            vo.Set(m_onYes);
            ReqClose();
        }

        public void OnClickNo()
        {
            // m_onNo is null when the caller gave no no-callback, and it is passed to vo.Set
            // unchanged before the close request.
            vo.Set(m_onNo);
            ReqClose();
        }



        protected virtual void Start()
        {
            CloseSilently();
        }
    }
}
