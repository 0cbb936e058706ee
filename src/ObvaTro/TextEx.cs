/*
 * Extension methods on Text that send text changes through a UILocalizedText on the same object,
 * adding one when it is missing, so the text follows language changes. ClearText and GetTextID
 * fall back to the plain Text when no such component exists.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ObvaTro
{
    public static class TextEx
    {
        /// <summary>
        /// 텍스트 지우기.
        /// </summary>
        /// <param name="compText"></param>
        public static void ClearText( this Text compText )
        {
            UILocalizedText compLocalizedText   = compText.GetComponent<UILocalizedText>();
            if (compLocalizedText != null)
            {
                // Clear also empties the ID and the format, so a later language change does not
                // refill the text.
                compLocalizedText.Clear();
                return;
            }

            compText.text   = string.Empty;
        }

        public static string GetTextID( this Text compText )
        {
            UILocalizedText compLocalizedText   = compText.GetComponent<UILocalizedText>();
            if( compLocalizedText != null )
            {
                return compLocalizedText.m_textID;
            }

            // A plain Text without the component has no ID, so this returns empty rather than its
            // displayed text.
            return string.Empty;
        }

        /// <summary>
        /// 텍스트 표시.
        /// </summary>
        public static void SetLocalizedTextOneLine( this Text compText, string szTextID )
        {
            UILocalizedText compLocalizedText   = compText.GetComponent<UILocalizedText>();
            if( compLocalizedText == null )
            {
                // A newly added component shows nothing until its Start runs, because OnLanguage
                // ignores calls made before then.
                compLocalizedText               = compText.gameObject.AddComponent<UILocalizedText>();
            }

            compLocalizedText.m_bRemoveNewLine  = true;
            compLocalizedText.m_szFormat        = string.Empty;

            compLocalizedText.SetTextID( szTextID );
        }

        /// <summary>
        /// 텍스트 표시.
        /// </summary>
        public static void SetLocalizedText( this Text compText, string szTextID )
        {
            UILocalizedText compLocalizedText = compText.GetComponent<UILocalizedText>();
            if( compLocalizedText == null )
            {
                compLocalizedText = compText.gameObject.AddComponent<UILocalizedText>();
            }

            // m_bRemoveNewLine keeps its old value, so a component set to one line by the method
            // above stays one line here.
            compLocalizedText.m_szFormat = string.Empty;

            compLocalizedText.SetTextID( szTextID );
        }

        /// <summary>
        /// 텍스트 표시.
        /// </summary>
        public static void SetLocalizedTextFormat( this Text compText, string szTextID, string szFormat )
        {
            UILocalizedText compLocalizedText   = compText.GetComponent<UILocalizedText>();
            if( compLocalizedText == null )
            {
                compLocalizedText               = compText.gameObject.AddComponent<UILocalizedText>();
            }

            // The format is itself a text ID: it is localized, and the localized szTextID fills
            // its {0}.
            compLocalizedText.m_szFormat        = szFormat;

            compLocalizedText.SetTextID( szTextID );
        }
    }
}
