/*
 * Popup that lists one entry per non-null row of the raid table. It also shows the raid key count
 * and the time until the next key through observers on the user manager. Opening requires enough
 * stage progress and rebuilds the list; both close paths clear it. Starting a stage closes the
 * popup silently. Start subscribes first and then closes silently, so the popup begins hidden.
 */
using Cysharp.Text;

using UnityEngine;

using ObvaTro;
using static ObvaTro.EventEx;
using ObvaTro.ObservableType;

namespace FenbeTia {
    public class UIRaidList : UIPopupGlobal<UIRaidList> {
        #region SERIALIZE_FIELD
        [SerializeField] UIRaidListItemMaker m_itemMaker;
        [SerializeField] UICurrencyAmount m_uiRaidKey;
        [SerializeField] UITextResize m_txtRaidKeyGenRemainTime;
        #endregion

        #region LOCAL_METHOD
        void ListRaid() {
            if (m_itemMaker == null) {
                return;
            }

            // Clears old entries first, so each open rebuilds the list rather than appending to
            // the previous one.
            m_itemMaker.ClearChildren();

            foreach (var data in NRaidData.Table.Values) {
                if (data == null) {
                    continue;
                }

                var listItem = m_itemMaker.CreateChild();
                if (listItem != null) {
                    listItem.Initialize(data);
                }
            }
        }
        #endregion

        #region OVERRIDE_METHOD
        public override void Open(On onClose = null) {
            // When the required raid stage is not reached, nothing is listed and the popup stays
            // closed.
            if (!NUserManager.IsEnoughStageProgress(NCastleSettings.data.raidOpenStage, true, "보스전 이용 불가")) {
                return;
            }

            ListRaid();
            base.Open(onClose);
        }

        /// <summary>
        /// Entries are destroyed on close and rebuilt on the next Open, so no rows are kept while
        /// the popup is hidden.
        /// </summary>
        public override void Close() {
            if (m_itemMaker != null) {
                m_itemMaker.ClearChildren();
            }

            base.Close();
        }

        public override void CloseSilently() {
            if (m_itemMaker != null) {
                m_itemMaker.ClearChildren();
            }

            base.CloseSilently();
        }
        #endregion

        #region CALLBACK
        void OnStartStage(IStageData argStage, int argStageNo) {
            CloseSilently();
        }

        void OnUserRaidKey(ObEncInt argAmount) {
            int amount = (int)argAmount;

            if (m_uiRaidKey != null) {
                m_uiRaidKey.SetAmount(CURRENCY.RAID_KEY, amount);
            }
        }

        void OnUserRaidKeyGenRemainSeconds(ObInt argRemainSeconds) {
            int remainSeconds = (int)argRemainSeconds;

            if (m_txtRaidKeyGenRemainTime != null) {
                // A positive count shows as the formatted time in parentheses; zero or less blanks
                // the text.
                if (remainSeconds > 0) {
                    m_txtRaidKeyGenRemainTime.SetText(ZString.Concat("(", remainSeconds.RemainSecondsToString(), ")"));
                } else {
                    m_txtRaidKeyGenRemainTime.SetText(string.Empty);
                }
            }
        }
        #endregion

        #region UNITY_CALLBACK
        protected override void OnDestroy() {
            base.OnDestroy();

            NUserManager.userRaidKey.DelObserver(OnUserRaidKey);
            NUserManager.userRaidKeyGenRemainSeconds.DelObserver(OnUserRaidKeyGenRemainSeconds);
            NGameController.onStartStage.Delete(OnStartStage);
        }

        void Start() {
            NUserManager.userRaidKey.AddObserver(OnUserRaidKey, true);
            NUserManager.userRaidKeyGenRemainSeconds.AddObserver(OnUserRaidKeyGenRemainSeconds, true);
            NGameController.onStartStage.Add(OnStartStage);

            CloseSilently();
        }
        #endregion
    }
}
