/*
 * Shows short in-game text alerts when a skill is still cooling down and when there is not enough
 * mana. Each alert has its own AlertText, set in the inspector, that supplies the text key, color
 * and display time. A handler applies that text to the single shared label, restarts the popup,
 * and closes it after the alert's duration.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FenbeTia
{
    /// <summary>
    /// 인게임에서 텍스트로 알림을 주는 창
    /// </summary>
    public class UINoticeIngameAlert : ObvaTro.UIPopupBase
    {
        [SerializeField] private Text m_txtAlert = null;
        [SerializeField] private AlertText m_alertSkillFailedCooltime = default;
        [SerializeField] private AlertText m_alertNotEnoughMana = default;

        private void OnSkillFailedCooltime(SkillDescription argSkillDesc)
        {
            m_alertSkillFailedCooltime.ApplyText(m_txtAlert);

            // Closing silently before opening restarts the popup, so repeated failures reset the
            // display timer rather than stacking.
            CloseSilently();
            Open();

            StartAutoClose(m_alertSkillFailedCooltime.duration);
        }

        private void OnNotEnoughMana(float argNeedAmount)
        {
            m_alertNotEnoughMana.ApplyText(m_txtAlert);

            CloseSilently();
            Open();

            StartAutoClose(m_alertNotEnoughMana.duration);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            SkillSystem.onFailedCooltime.Delete(OnSkillFailedCooltime);
            NUserManager.onNotEnoughMana.Delete(OnNotEnoughMana);

        }

        void Start()
        {
            SkillSystem.onFailedCooltime.Add(OnSkillFailedCooltime);
            NUserManager.onNotEnoughMana.Add(OnNotEnoughMana);

            CloseSilently();
        }


    }

    /// <summary>
    /// Holds the inspector settings for one alert. ApplyText writes the localized key and the color
    /// onto the label, and duration is used for the auto-close time. A null label is ignored.
    /// </summary>
    [System.Serializable]
    public struct AlertText
    {
        [SerializeField] private string m_szTextKey;
        [SerializeField] private Color m_color;
        [SerializeField] private float m_fDuration;

        public float duration { get { return m_fDuration; } }
        public void ApplyText(Text argText)
        {
            if (argText == null)
                return;

            ObvaTro.TextEx.SetLocalizedText(argText, m_szTextKey);
            argText.color = m_color;
        }
    }
}
