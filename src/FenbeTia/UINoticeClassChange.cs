/*
 * Pops up a notice when a unit's class changes. It shows the unit's icon and localized name,
 * restarts the popup and closes it automatically. Start subscribes to UserUnit.onClassChange and
 * hides the popup, and OnDestroy unsubscribes.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace FenbeTia
{
    /// <summary>
    /// 영웅 클래스 변경 알림창
    /// </summary>
    public class UINoticeClassChange : ObvaTro.UIPopupBase
    {
        [SerializeField] private UIUnitIcon m_uiUnitIcon = null;
        [SerializeField] private Text m_txtName = null;
        [SerializeField] private string m_szOpenAudioSfx = string.Empty;

        protected override void PlaySoundOpen()
        {
            NSoundManager.ReqPlayEffectSolo(m_szOpenAudioSfx);
        }

        private void OnUnitClassChange(UserUnit argUnit, int argPrevID)
        {
            if (argUnit == null)
                return;

            if (m_uiUnitIcon != null)
            {
                m_uiUnitIcon.SetUnit(argUnit);
            }

            if(m_txtName != null)
            {
                string szName = string.Empty;

                // If the unit is not in the table, the name stays an empty string.
                Unit unitData = Unit.GetTableData(argUnit.unitID);
                if(unitData != null)
                {
                    szName = unitData.Name;
                }

                ObvaTro.TextEx.SetLocalizedText(m_txtName, szName);
            }

            // Closing silently first restarts the popup and its auto-close even when a previous
            // notice is still showing.
            CloseSilently();
            Open();

            StartAutoClose();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            UserUnit.onClassChange.Delete(OnUnitClassChange);
        }

        void Start()
        {
            UserUnit.onClassChange.Add(OnUnitClassChange);

            CloseSilently();
        }
    }
}
