/*
 * Asks the player for a store review once every few calls, until the review callback has run once.
 * Start copies the inspector values into static fields that the static RequestStoreReview reads;
 * until then, the empty URL makes it do nothing. OnClickReview opens the store page and records a
 * flag in EncryptPrefs that stops all later requests.
 */
using UnityEngine;

namespace ObvaTro
{
    public class UIRequestReview : MonoBehaviour
    {
        private const string PREFS_KEY_REVIEW = "PREFS_KEY_REVIEW";

        [SerializeField]
        private string m_szUrlAppStore = "https://itunes.apple.com/app/example-app/id0000000000";

        [SerializeField]
        private string m_szUrlGooglePlay = "market://details?id=com.example.cardgame";

        [SerializeField]
        private int m_iRepeatInterval = 5;

        [SerializeField]
        private string m_szReviewTitle = "Did you enjoy the game?";

        [SerializeField]
        private string m_szReviewMessage = "Please rate the game";

        private static string MARKET_URL = string.Empty;

        public static EventEx.Type<EventEx.On> onRequestStoreReview;

        private static int s_iCurrentCheckCount = 0;
        private static int s_iRepeatInterval = 0;
        private static string s_szReviewTitle = string.Empty;
        private static string s_szReviewMessage = string.Empty;
        
        public static void RequestStoreReview()
        {
            if (string.IsNullOrEmpty(MARKET_URL))
            {
                return;
            }

            if (EncryptPrefs.GetBool(PREFS_KEY_REVIEW))
            {
                return;
            }

            // Example with an interval of 5: calls one to four only raise the counter, and the
            // fifth reaches 5, resets the counter to zero and shows the request.
            if ((++s_iCurrentCheckCount) < s_iRepeatInterval)
            {
                return;
            }
            s_iCurrentCheckCount = 0;

            // Handlers on onRequestStoreReview get the first chance; the yes/no popup is the
            // fallback when Call returns false.
            if (onRequestStoreReview.Call(OnClickReview) == false)
            {
                UIPopupYesNo.RequestOpen(s_szReviewTitle, s_szReviewMessage, OnClickReview);
            }
        }

        private static void OnClickReview()
        {
            Application.OpenURL(MARKET_URL);
            EncryptPrefs.SetBool(PREFS_KEY_REVIEW, true);
        }

        private void Start()
        {
            MARKET_URL = m_szUrlGooglePlay;
            s_iRepeatInterval = m_iRepeatInterval;
            s_szReviewTitle = m_szReviewTitle;
            s_szReviewMessage = m_szReviewMessage;
        }
    }
}
