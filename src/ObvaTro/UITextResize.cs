/*
 * Sizes a Text to its preferred width and height and sizes its RectTransform to match. Initialize
 * turns off wrapping and best fit, so the preferred size is the text's natural single-line size.
 * SetText and UpdateSize call Initialize themselves if Awake has not yet run.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ObvaTro
{
    [RequireComponent(typeof(Text))]
    public class UITextResize : MonoBehaviour
    {
        private Text m_text;
        private RectTransform m_trResizeBackground;

        private void Initialize()
        {
            m_text = GetComponent<Text>();
            m_text.horizontalOverflow = HorizontalWrapMode.Overflow;
            m_text.resizeTextForBestFit = false;

            m_trResizeBackground = GetComponent<RectTransform>();
        }

        public void SetText(string argText)
        {
            if (m_text == null || m_trResizeBackground == null)
            {
                Initialize();
            }
            m_text.text = argText;
            UpdateSize();
        }

        public void UpdateSize()
        {
            if (m_text == null || m_trResizeBackground == null)
            {
                Initialize();
            }

            // The preferred size is read after the text is set, so it measures the new string.
            Vector2 textSize = new Vector2(m_text.preferredWidth, m_text.preferredHeight);
            Vector2 deltaSize = m_trResizeBackground.sizeDelta - m_text.rectTransform.sizeDelta;

            // The width follows the text while the stored height is kept; the text rect then takes
            // the full preferred size.
            m_trResizeBackground.sizeDelta = new Vector2(textSize.x + deltaSize.x, m_trResizeBackground.sizeDelta.y);
            m_text.rectTransform.sizeDelta = textSize;
        }

        private void Awake()
        {
            Initialize();
        }
    }
}
