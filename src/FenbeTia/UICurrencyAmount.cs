/*
 * Renders a currency amount as an icon plus text and stretches an optional background to fit the
 * text. Time-based currencies are converted to seconds and shown as remaining time; every other
 * type goes through a localized number format.
 */
using UnityEngine;
using UnityEngine.UI;
using ObvaTro;

namespace FenbeTia
{
    public class UICurrencyAmount : MonoBehaviour
    {
        [SerializeField] private Image m_imgIcon = null;
        [SerializeField] private Text m_txtAmount = null;
        [SerializeField] private RectTransform m_trResizeBackground = null;
        [SerializeField] private bool m_bBigIcon = false;
        /// <summary>
        /// The default format groups thousands with no decimals, so 1234567.8 becomes "1,234,568"
        /// under a culture that uses commas; the format itself is looked up through StringLocalizer
        /// first.
        /// </summary>
        [SerializeField] private string m_szFormat = "{0:n0}";

        public Text txtAmount
        {
            get
            {
                return m_txtAmount;
            }
        }

        public void SetAmount(CurrencyAmount argAmount)
        {
            SetAmount(argAmount.type, argAmount.amount);
        }

        public void SetAmount(CURRENCY argCurrency, double argAmount)
        {
            SetIcon(argCurrency);

            // SPEED_UP and AUTO_PLAY amounts are multiplied by the seconds-per-minute constant
            // before being turned into remaining-time text.
            if (argCurrency == CURRENCY.SPEED_UP)
            {
                SetTimeAmount(argAmount * ObvaTroConstants.FLOAT_SECONDS_A_MINUTE);
            }
            else if(argCurrency == CURRENCY.AUTO_PLAY)
            {
                SetTimeAmount(argAmount * ObvaTroConstants.FLOAT_SECONDS_A_MINUTE);
            }
            else
            {
                SetAmount(argAmount);
            }
        }

        public void SetIcon(CURRENCY argCurrency)
        {
            if (m_imgIcon == null) { return; }

            // m_bBigIcon picks between the big and normal sprite sets; when there is no sprite for
            // the currency, the icon object is hidden.
            var bigIcon = m_bBigIcon ? NSpriteSettings.GetBigIcon(argCurrency) : NSpriteSettings.GetIcon(argCurrency);
            if (bigIcon != null)
            {
                m_imgIcon.sprite = bigIcon;
                m_imgIcon.gameObject.SetActive(true);
            }
            else
            {
                m_imgIcon.gameObject.SetActive(false);
            }
        }

        public void SetAmount(double argAmount)
        {
            if (m_txtAmount != null)
            {
                if (string.IsNullOrEmpty(m_szFormat))
                {
                    m_txtAmount.text = argAmount.ToString();
                }
                else
                {
                    m_txtAmount.text = string.Format(StringLocalizer.GetLocalizedString(m_szFormat), argAmount);
                }
            }

            ResizeBackground();
        }

        public void SetTimeAmount(double argAmount)
        {
            if (m_txtAmount != null)
            {
                m_txtAmount.text = ((float)argAmount).RemainSecondsToText(ObvaTro.TimeFormat.GetFullFormat());
            }
            ResizeBackground();
        }

        private void ResizeBackground()
        {
            if (m_txtAmount == null || m_trResizeBackground == null)
            {
                return;
            }

            var textSize = new Vector2(m_txtAmount.preferredWidth, m_txtAmount.preferredHeight);
            // The offset is read before the text rect is resized, so it captures the current
            // padding: a 200-wide background around a 160-wide text rect keeps 40, and a 90-wide
            // preferred text then yields a 130-wide background. Only the background's width
            // changes.
            var textOffset = m_trResizeBackground.sizeDelta - m_txtAmount.rectTransform.sizeDelta;

            m_trResizeBackground.sizeDelta = new Vector2(textSize.x + textOffset.x, m_trResizeBackground.sizeDelta.y);
            m_txtAmount.rectTransform.sizeDelta = textSize;
        }
    }
}
