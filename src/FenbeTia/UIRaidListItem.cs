/*
 * Fills one raid row with its boss icon, name, description, battle level, reward icons, entry
 * count and lock state. After Initialize, raid record events and a per-second time tick keep the
 * entry count and the reset countdown up to date. Start subscribes to both, and OnDestroy removes
 * them.
 */
using System;
using Cysharp.Text;

using UnityEngine;
using UnityEngine.UI;

using ObvaTro;
using static ObvaTro.EventEx;
using ObvaTro.ObservableType;

namespace FenbeTia {
    public class UIRaidListItem : MonoBehaviour {
        #region SERIALIZE_FIELD
        [SerializeField] Image m_imgBossIcon;
        [SerializeField] Text m_txtBossName;
        [SerializeField] Text m_txtDescription;
        [SerializeField] Text m_txtBattleLevel;

        [SerializeField] Text m_txtEntryCount;
        [SerializeField] Text m_txtEntryResetRemainTime;
        [SerializeField] UICurrencyAmount m_uiEntryPrice;
        [SerializeField] GameObject m_objLock;

        [SerializeField] Image m_prefabRewards;
        [SerializeField] ChildMaker m_rewardItemMaker;
        #endregion

        #region LOCAL_VARIABLE
        /// <summary>
        /// Set by Initialize, then used to filter record events and to start the raid on click.
        /// </summary>
        int m_iRaidID;
        #endregion

        #region LOCAL_METHOD
        public void Initialize(NRaidData argRaidData) {
            if (argRaidData == null) {
                return;
            }

            m_iRaidID = argRaidData.Id;

            if (m_imgBossIcon != null) {
                m_imgBossIcon.sprite = NResourceManager.LoadSprite(ResourceCategoryType.IconMap, argRaidData.iconPath);
            }

            if (m_txtBossName != null) {
                m_txtBossName.SetLocalizedText(argRaidData.name);
            }

            if (m_txtDescription != null) {
                m_txtDescription.SetLocalizedText(argRaidData.description);
            }

            if (m_txtBattleLevel != null) {
                m_txtBattleLevel.text = argRaidData.battleLevel.ToString();
            }

            if (m_uiEntryPrice != null) {
                // The entry price is shown as a fixed amount of 1 raid key.
                m_uiEntryPrice.SetAmount(CURRENCY.RAID_KEY, 1d);
            }

            if (m_rewardItemMaker != null && argRaidData.rewardIcons != null) {
                for (int i = 0, e = argRaidData.rewardIcons.Length; i < e; i++) {
                    // Empty icon names and sprites that fail to load are skipped, so the number of
                    // reward frames can be smaller than the array length.
                    if (string.IsNullOrEmpty(argRaidData.rewardIcons[i])) {
                        continue;
                    }

                    var icon = NResourceManager.LoadSprite(ResourceCategoryType.IconReward, argRaidData.rewardIcons[i]);
                    if (icon == null) {
                        continue;
                    }

                    // Each frame is a new Image made from the reward prefab and activated after
                    // its sprite is set.
                    var rewardFrame = m_rewardItemMaker.CreateChild<Image>(m_prefabRewards);
                    if (rewardFrame != null) {
                        rewardFrame.sprite = icon;
                        rewardFrame.gameObject.SetActive(true);
                    }
                }
            }

            // The record may be null; UpdateRecord then treats the remaining entries as 0.
            var raidRecord = NRaidManager.GetRaidRecord(m_iRaidID, false);
            UpdateRecord(raidRecord, argRaidData.maxEntryCount);

            bool isLocked = !NRaidManager.IsOpenRaid(m_iRaidID, false);
            m_objLock.SafeSetActive(isLocked);
        }

        void UpdateRecord(UserRaidRecord argRecord, int argMaxEntryCount) {
            // Remaining entries equal the maximum minus the entries used. With a maximum of 3 and
            // 1 used, the text shows "2/3". A null record leaves the value at 0.
            int playeCount = 0;

            if (argRecord != null) {
                playeCount = argMaxEntryCount - argRecord.entryCount;
            }

            if (m_txtEntryCount != null) {
                // With no entries left, the count is hidden and the reset countdown takes its
                // place.
                if (playeCount > 0) {
                    m_txtEntryCount.text = $"{playeCount}/{argMaxEntryCount}";
                    m_txtEntryCount.gameObject.SetActive(true);
                } else {
                    m_txtEntryCount.gameObject.SetActive(false);
                }
            }

            if (m_txtEntryResetRemainTime != null) {
                if (playeCount > 0) {
                    m_txtEntryResetRemainTime.gameObject.SetActive(false);
                } else {
                    m_txtEntryResetRemainTime.gameObject.SetActive(true);
                    // Fills the countdown right away instead of leaving it blank until the next
                    // second tick.
                    OnTimeSeconds(TimeManager.LocalNow);
                }
            }
        }
        #endregion

        #region UI_EVENT
        public void OnClickEnter() {
            NRaidManager.ReqStartRaid(m_iRaidID);
        }
        #endregion

        #region CALLBACK
        void OnRaidRecord(UserRaidRecord argRaidRecord) {
            if (argRaidRecord == null || argRaidRecord.raidID != m_iRaidID) {
                return;
            }

            // The record event carries no maximum, so it is read again from the raid table. A
            // missing table row leaves the display unchanged.
            NRaidData raidData = NRaidData.GetTableData(m_iRaidID);
            if (raidData == null) {
                return;
            }

            UpdateRecord(argRaidRecord, raidData.maxEntryCount);
        }

        void OnTimeSeconds(DateTime argLocalNow) {
            // Updates only while the countdown is visible, showing the seconds left until the next
            // day as text.
            if (m_txtEntryResetRemainTime != null && m_txtEntryResetRemainTime.gameObject.activeSelf) {
                m_txtEntryResetRemainTime.text = argLocalNow.RemainSecondsUntilTomorrow().RemainSecondsToText();
            }
        }
        #endregion

        #region UNITY_CALLBACK
        void OnDestroy() {
            UserRaidRecord.onRaidRecord.Delete(OnRaidRecord);
            TimeManager.onSeconds.Delete(OnTimeSeconds);
        }

        void Start() {
            UserRaidRecord.onRaidRecord.Add(OnRaidRecord);
            TimeManager.onSeconds.Add(OnTimeSeconds);
        }
        #endregion
    }
}
