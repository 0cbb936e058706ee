/*
 * Displays one stage row of the dungeon list: a 1-based stage label, the battle level, reward
 * slots, and lock/ready/complete/complete-now markers derived from dungeon records. UIDungeonReady
 * creates each row, calls Initialize with the row's index, and reads isLocked to choose its scroll
 * target. The enter and reward buttons send requests to NDungeonManager with the stored stage id.
 * A row re-reads its records when onDungeonRewarded reports that same stage.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using ObvaTro;

namespace FenbeTia
{
    public class UIDungeonReadyItem : MonoBehaviour
    {
        /// <summary>
        /// {0} receives the row index plus one.
        /// </summary>
        private const string STAGE_STEP_FORMAT = "{0} 단계";
        [SerializeField]
        private Text m_txtStageName;
        [SerializeField]
        private UITextResize m_txtBattleLevel;
        [SerializeField]
        private UICurrencyAmount[] m_uiRewards;

        ////////////////////////////////////////////////////////////

        [SerializeField]
        private GameObject m_objReady;
        [SerializeField]
        private GameObject m_objComplete;
        [SerializeField]
        private GameObject m_objCompleteNow;
        [SerializeField]
        private GameObject m_objLock;
        ////////////////////////////////////////////////////////////

        private int m_iDungeonStageID;

        /// <summary>
        /// Reflects the lock marker set by ApplyRecord. It is false when no lock object is
        /// assigned.
        /// </summary>
        public bool isLocked  { get { return m_objLock != null ? m_objLock.activeSelf : false; } }

        public void Initialize(NDungeonStageData argDungeonStageData, int argIndex)
        {
            if (argDungeonStageData == null)
            {
                return;
            }

            // Kept for the button requests and for filtering reward events to this row.
            m_iDungeonStageID = argDungeonStageData.Id;

            if (m_txtStageName != null)
            {
                m_txtStageName.SetLocalizedText(string.Format(STAGE_STEP_FORMAT, (argIndex + 1)));
            }

            if (m_txtBattleLevel != null)
            {
                m_txtBattleLevel.SetText(argDungeonStageData.battleLevel.ToString());
            }

            if (m_uiRewards != null)
            {
                // Reward slot i shows the stage's i-th reward. Any other reward type, or a
                // treasure group with no currency, leaves the icon at NONE and the amount text
                // empty.
                for (int i = 0, imax = m_uiRewards.Length; i < imax; ++i)
                {
                    if (m_uiRewards[i] == null)
                    {
                        continue;
                    }

                    CURRENCY currency = CURRENCY.NONE;
                    string amountStr = string.Empty;

                    var rewardData = argDungeonStageData.GetRewardData(i); // i번째 보상 가져오기

                    if (rewardData.type == REWARD_TYPE.CURRENCY)
                    {
                        // For currency rewards, the reward id is used directly as the CURRENCY
                        // value.
                        currency = (CURRENCY)rewardData.rewardID;
                        amountStr = rewardData.rewardAmount.ToStringWithComma();
                    }
                    else if(rewardData.type == REWARD_TYPE.TREASURE)
                    {
                        int amount1 = 0;
                        int amount2 = 0;
                        
                        var groupData = TreasureData.GetGroupData(rewardData.rewardID);
                        if(groupData != null)
                        {
                            currency = groupData.GetRewardCurrency();
                            if (currency != CURRENCY.NONE)
                            {
                                // Treasure groups show the minimum-to-maximum range of their
                                // currency, formatted as "amount1 ~ amount2".
                                groupData.GetRewardRange(REWARD_TYPE.CURRENCY, (int)currency, out amount1, out amount2);

                                amountStr = $"{amount1.ToStringWithComma()} ~ {amount2.ToStringWithComma()}";
                            }
                        }
                    }
                    
                    m_uiRewards[i].SetIcon(currency);
                    if(m_uiRewards[i].txtAmount != null)
                    {
                        m_uiRewards[i].txtAmount.text = amountStr;
                    }
                }
            }

            ApplyRecord(argDungeonStageData);
        }

        /// <summary>
        /// A record with entryCount above 0 shows complete instead of ready. A record with no
        /// entries whose next stage already has a record shows complete-now. No record, plus a
        /// previous stage id whose record is missing, shows the lock. A stage with no record and no
        /// previous id stays unlocked and ready.
        /// </summary>
        private void ApplyRecord(NDungeonStageData argDungeonStageData)
        {
            if (argDungeonStageData == null)
            {
                return;
            }

            bool lockListenter = false; //잠금
            bool receiveListenter = false;//보상받기
            bool completeNow = false; //완료 처리

            var dungeonRecord = NDungeonManager.GetDungeonRecord(argDungeonStageData.Id);
            if (dungeonRecord != null)
            {
                if (dungeonRecord.entryCount > 0)
                {
                    receiveListenter = true;
                }
                else
                {
                    int nextDungeonID = argDungeonStageData.nextDungeonID;
                    if (nextDungeonID > 0)
                    {
                        var nextRecord = NDungeonManager.GetDungeonRecord(nextDungeonID);
                        if (nextRecord != null)
                        {
                            completeNow = true;
                        }
                    }
                }
            }
            else
            {
                int prevDungeonID = argDungeonStageData.prevDungeonID;
                if (prevDungeonID > 0)
                {
                    var prevRecord = NDungeonManager.GetDungeonRecord(prevDungeonID);
                    if (prevRecord == null)
                    {
                        lockListenter = true;
                    }
                }
            }

            // The lock and complete-now markers are set independently of ready/complete.
            m_objLock.SafeSetActive(lockListenter);

            m_objReady.SafeSetActive(!receiveListenter);
            m_objComplete.SafeSetActive(receiveListenter);

            m_objCompleteNow.SafeSetActive(completeNow);
        }

        public void OnClickEnter()  //입장버튼
        {
            NDungeonManager.ReqEnterDungeon(m_iDungeonStageID);
        }

        public void OnClickReward() //보상받기
        {
            NDungeonManager.ReqCompleteNow(m_iDungeonStageID);
        }

        /// <summary>
        /// Only events for this row's stage id are applied. The reward list and the complete-now
        /// flag are not used.
        /// </summary>
        private void OnDungeonRewarded(NDungeonStageData argStageData, List<RewardData> argRewardList, bool argCompleteNow)
        {
            if(argStageData == null)
            {
                return;
            }

            if(argStageData.Id != m_iDungeonStageID)
            {
                return;
            }

            ApplyRecord(argStageData);
        }

        private void OnDestroy()
        {
            NDungeonManager.onDungeonRewarded.Delete(OnDungeonRewarded);
        }

        /// <summary>
        /// The subscription starts in Start, so reward events raised before this row's Start are
        /// not applied to it.
        /// </summary>
        private void Start()
        {
            NDungeonManager.onDungeonRewarded.Add(OnDungeonRewarded);
        }

    }

    /// <summary>
    /// Binds the generic child maker to stage rows for UIDungeonReady.
    /// </summary>
    public class UIDungeonReadyItemMaker : ChildMakerBehaviour<UIDungeonReadyItem>
    {
    }
}
