/*
 * Animates a number shown in a Text from a start value to a target over a set duration, tinting
 * the text while it changes. The generic UITextSlide keeps the start, target and current values.
 * SetDelayValue picks a colour by comparing the values, and Update calls UpdateValue each frame,
 * which asks the static lerp delegate for the value at the current time and rewrites the text when
 * it changes. Each concrete subclass installs its own lerp function in a static constructor:
 * UITextSlideInt for whole numbers and UITextSliderMoney for doubles with a currency suffix. Two
 * extension methods set a value on any Text, going through a slider component when one is
 * attached.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace ObvaTro
{
    [RequireComponent(typeof(Text))]
    public abstract class UITextSlide<T> : MonoBehaviour where T : IComparable<T>, IEquatable<T>
    {
        public delegate T Lerp(T curValue, T destValue, float fStartTime, float fDuration, float fCurrentTime);
        public delegate string ValueFormatter(T value);
        /// <summary>
        /// Static fields are separate for each T, so UITextSlideInt and UITextSliderMoney each fill
        /// their own copy; UpdateValue calls it once current and target differ.
        /// </summary>
        protected static Lerp s_lerpSlider = null;

        [SerializeField]
        private bool m_bUnscaledTime = false;

        [SerializeField]
        private float m_fDuration = 1f;

        [SerializeField]
        private Color m_colPositive = Color.green;

        [SerializeField]
        private Color m_colNegative = Color.red;

        [SerializeField]
        private Text m_text;

        private float m_fStartTime = 0f;
        private T m_startValue;
        private T m_destValue;
        private T m_curValue;

        /// <summary>
        /// Time after which the tint reverts; float.MaxValue marks it as already reverted.
        /// </summary>
        private float m_fColorEndTime = 0f;
        private Color m_colorDefault;
        private Color m_colorDelay;
        private bool m_bInitialized = false;

        private ValueFormatter m_valueFormatter;

        public UnityEngine.UI.Text uiText { get { CheckInitialize(); return m_text; } }
        public float duration { get { return m_fDuration; } set { m_fDuration = value; } }
        public Color defaultColor {
            get
            {
                CheckInitialize();
                return m_colorDefault;
            }
            set
            {
                CheckInitialize();
                m_text.color = value;
                m_colorDefault = value;
            }
        }
        public Color positiveColor { get { return m_colPositive; } set { m_colPositive = value; } }
        public Color negativeColor { get { return m_colNegative; } set { m_colNegative = value; } }

        public bool unscaledTime { get { return m_bUnscaledTime; } set { m_bUnscaledTime = value; } }
        public ValueFormatter valueFormatter { get { return m_valueFormatter; } set { m_valueFormatter = value; } }
        public T curValue { get { return m_curValue; } }

        private float currentTime { get { return m_bUnscaledTime ? Time.unscaledTime : Time.time; } }


        public void SetDelayValue(T newValue)
        {
            SetDelayValue(m_curValue, newValue);
        }

        public void SetDelayValue(T startValue, T destValue)
        {
            Color colDest = this.defaultColor;
            // Rising values take positiveColor, falling ones negativeColor, and equal ones the
            // default colour.
            int iSortOrder = destValue.CompareTo(startValue);
            if (iSortOrder > 0)
            {
                colDest = this.positiveColor;
            }
            else if (iSortOrder < 0)
            {
                colDest = this.negativeColor;
            }
            SetDelayValue(startValue, destValue, colDest);
        }

        public void SetDelayValue(T startValue, T destValue, Color colValue)
        {
            // Equal start and target leave the value, text and colour untouched.
            if (startValue.Equals(destValue))
            {
                return;
            }

            // The start value is shown at once; SetValue's write to m_destValue is overwritten
            // just below.
            SetValue(startValue);

            m_fStartTime = currentTime;

            m_startValue = startValue;
            m_destValue = destValue;

            // The tint lasts 0.2 seconds past the animation; for example, a start at 10 with
            // duration 1 resets the colour after 11.2.
            m_fColorEndTime = m_fStartTime + m_fDuration + 0.2f;
            m_colorDelay = colValue;
        }

        /// <summary>
        /// Jumps without animation: once current and target are equal, UpdateValue stops lerping
        /// and only clears the tint when its end time passes.
        /// </summary>
        public void SetValue(T newValue)
        {
            m_curValue = newValue;
            m_destValue = newValue;
            ApplyText();
        }

        private void ApplyText()
        {
            CheckInitialize();
            if(m_valueFormatter != null)
            {
                uiText.text = m_valueFormatter(m_curValue);
            }
            else
            {
                uiText.text = m_curValue.ToString();
            }
        }

        public void UpdateValue()
        {
            float fCurTime = currentTime;
            if (!m_curValue.Equals(m_destValue))
            {
                // Every frame lerps from m_startValue rather than from the current value, so
                // rounding does not pile up frame after frame.
                T newValue = s_lerpSlider(m_startValue, m_destValue, m_fStartTime, m_fDuration, fCurTime);
                if (newValue.Equals(m_curValue) == false)
                {
                    m_curValue = newValue;
                    ApplyText();
                    // The colour is set only when the shown value changes.
                    uiText.color = m_colorDelay;
                }
            }
            else if (m_fColorEndTime < currentTime)
            {
                // Setting float.MaxValue restores the default colour only once per animation.
                m_fColorEndTime = float.MaxValue;
                uiText.color = this.defaultColor;
            }
        }

        private void CheckInitialize()
        {
            // Runs at most once, on first use of uiText, defaultColor or ApplyText, rather than in
            // Awake.
            if (m_bInitialized)
            {
                return;
            }
            m_bInitialized = true;

            InitializeText();
        }

        protected virtual void InitializeText()
        {
            if(m_text == null)
            {
                m_text = GetComponent<Text>();
            }
            // Whatever colour the Text has at that moment becomes the default that is restored
            // after a tint.
            m_colorDefault = m_text.color;
        }

        protected virtual void Update()
        {
            UpdateValue();
        }
    }

    public class UITextSlideInt : UITextSlide<int>
    {
        static UITextSlideInt()
        {
            s_lerpSlider = LerpValue;
        }

        // 계속해서 누적됬을 경우 Mathf.Lerp로 인한 오차가 발생하여 구현
        public static int LerpValue(int iCurValue, int iDestValue, float fStartTime, float fDuration, float currentTime)
        {
            if(fDuration <= 0f || iCurValue == iDestValue)
            {
                return iDestValue;
            }

            float timeBlend = (currentTime - fStartTime) / fDuration;

            if (timeBlend >= 1.0f)
            {
                return iDestValue;
            }
            else if (timeBlend <= 0f)
            {
                return iCurValue;
            }

            int iAmoundDelta = iDestValue - iCurValue;
            // Example: from 100 to 200 over 2 s, at 0.5 s the blend is 0.25 and the result is 100
            // + floor(25) = 125. Because of flooring, the target is reached only when the blend
            // hits 1.
            int iBlendAmound = iCurValue + Mathf.FloorToInt(iAmoundDelta * timeBlend);

            return iBlendAmound;
        }
    }

    /// <summary>
    /// Formats through an optional custom formatter and always appends the currency suffix.
    /// </summary>
    public class UITextSliderMoney : UITextSlide<double>
    {
        public string currency
        {
            get
            {
                return m_szPostfix;
            }
            set
            {
                m_szPostfix = value;
            }
        }

        [SerializeField]
        private string m_szPostfix = string.Empty;

        private ValueFormatter m_moneyFormatter;
        
        static UITextSliderMoney()
        {
            s_lerpSlider = LerpValue;
        }

        public void Initialize(double curValue, ValueFormatter newFormat, string newCurrency)
        {
            m_moneyFormatter = newFormat;
            // MoneyFormat wraps the given formatter, so a null newFormat falls back to
            // ToStringWithComma.
            this.valueFormatter = MoneyFormat;
            this.currency = newCurrency;
            SetValue(curValue);
        }

        protected override void InitializeText()
        {
            base.InitializeText();

            // A formatter set earlier, for example by Initialize, is kept; MoneyFormat is filled
            // in only when none is set.
            if(this.valueFormatter == null)
            {
                this.valueFormatter = MoneyFormat;
            }
        }

        // 계속해서 누적됬을 경우 Mathf.Lerp로 인한 오차가 발생하여 구현
        public static double LerpValue(double iCurValue, double iDestValue, float fStartTime, float fDuration, float currentTime)
        {
            if (fDuration <= 0f || iCurValue == iDestValue)
            {
                return iDestValue;
            }

            float timeBlend = (currentTime - fStartTime) / fDuration;

            if (timeBlend >= 1.0f)
            {
                return iDestValue;
            }
            else if (timeBlend <= 0f)
            {
                return iCurValue;
            }

            // No flooring here, so the double moves smoothly; for example, 0 to 1000 at a blend of
            // 0.3 gives 300.
            double iAmoundDelta = iDestValue - iCurValue;
            double iBlendAmound = iCurValue + iAmoundDelta * timeBlend;

            return iBlendAmound;
        }

        public string MoneyFormat(double iValue)
        {
            if (m_moneyFormatter == null)
            {
                return iValue.ToStringWithComma() + m_szPostfix;
            }
            return m_moneyFormatter(iValue) + m_szPostfix;
        }
    }

    public static class UITextSliderExtensions
    {
        public static void SafeSetValue<T>(this UnityEngine.UI.Text text, T value) where T : IComparable<T>, IEquatable<T>
        {
            if (text == null)
            {
                return;
            }
            // GetComponent with the generic base type also finds a subclass for the same T, for
            // example UITextSlideInt when T is int.
            UITextSlide<T> textSlider = text.GetComponent<UITextSlide<T>>();

            if (textSlider != null)
            {
                textSlider.SetValue(value);
            }
            else
            {
                // Without a slider, the value is written at once via ToString.
                text.text = value.ToString();
            }
        }

        public static void SafeSetDelayValue<T>(this UnityEngine.UI.Text text, T startValue, T destValue) where T : IComparable<T>, IEquatable<T>
        {
            if (text == null)
            {
                return;
            }
            UITextSlide<T> textSlider = text.GetComponent<UITextSlide<T>>();

            if (textSlider != null)
            {
                textSlider.SetDelayValue(startValue, destValue);
            }
            else
            {
                // Without a slider, only the target is shown, with no animation.
                text.text = destValue.ToString();
            }
        }
    }
}
