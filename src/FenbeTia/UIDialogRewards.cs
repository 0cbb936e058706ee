/*
 * Shows a reward dialog for many reward events: coupons, cloud coupons, mail, raids, dungeons,
 * doubled storage collection, beginner attendance, castle pass and guild attendance. Start
 * subscribes a handler to each event, and OnDestroy removes the same handlers. Most handlers clear
 * the old rows, set a title and message, add one row per reward through m_itemMaker, and open at
 * once. Raid rewards, and dungeon rewards not claimed right away, are only staged and flagged in
 * m_bReadyReward. OnExitStage opens the staged dialog when the player leaves a raid or dungeon
 * stage, and Open clears the flag.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace FenbeTia
{
    /// <summary>
    /// 보상지급을 알리는 다이얼로그
    /// </summary>
    public class UIDialogRewards : ObvaTro.UIPopupGlobal<UIDialogRewards>
    {
        [SerializeField] private UIDialogRewardItemMaker m_itemMaker = null;
        [SerializeField] private Text m_txtTitle = null;
        [SerializeField] private Text m_txtMessage = null;
        /// <summary>
        /// Set to true when raid or dungeon rewards are filled in but not yet shown. OnExitStage
        /// reads it to decide whether to open, and Open resets it to false.
        /// </summary>
        private bool m_bReadyReward = false;

        /// <summary>
        /// The AddReward methods only append rows, so every handler calls this first; otherwise
        /// rows from the previous reward would stay in the list.
        /// </summary>
        public void ClearRewards()
        {
            if (m_itemMaker != null)
            {
                m_itemMaker.ClearChildren();
            }
        }

        /// <summary>
        /// Adds one row per non-empty amount. A null array adds nothing, and a null child from the
        /// maker is skipped. Because of params, callers can pass a single amount, a few amounts, or
        /// a whole array.
        /// </summary>
        public void AddRewardCurrency(params CurrencyAmount[] argAmount)
        {
            if (m_itemMaker == null)
                return;

            if (argAmount == null)
                return;

            int nLength = argAmount.Length;
            for (int i = 0; i < nLength; ++i)
            {
                if (argAmount[i].isEmpty)
                    continue;

                var item = m_itemMaker.CreateChild();
                if (item == null)
                    continue;

                item.Initialize(argAmount[i]);
            }
        }

        /// <summary>
        /// Adds exactly one row for one equipment item. A null item, which happens when the table
        /// lookup finds nothing, adds nothing.
        /// </summary>
        private void AddRewardEquipItem(EquipItemData argEquipItem)
        {
            if (m_itemMaker == null)
                return;

            if (argEquipItem == null)
                return;

            var item = m_itemMaker.CreateChild();
            if (item == null)
                return;

            item.Initialize(argEquipItem);
        }

        /// <summary>
        /// Adds one row that carries the count. An amount of zero or less adds no row.
        /// </summary>
        private void AddRewardUnitCard(NArtifact argUnitCard, int argAmount)
        {
            if (m_itemMaker == null)
                return;

            if (argUnitCard == null)
                return;

            if (0 >= argAmount)
                return;

            var item = m_itemMaker.CreateChild();
            if (item == null)
                return;

            item.Initialize(argUnitCard, argAmount);
        }

        public void SetTitle(string argText)
        {
            if (m_txtTitle == null)
                return;

            ObvaTro.TextEx.SetLocalizedText(m_txtTitle, argText);
        }

        /// <summary>
        /// Callers pass the value first and a format with a {0} placeholder second, for example a
        /// coupon name with "[{0}] ...".
        /// </summary>
        public void SetTitle(string argText, string argFormat)
        {
            if (m_txtTitle == null)
                return;

            ObvaTro.TextEx.SetLocalizedTextFormat(m_txtTitle, argText, argFormat);
        }

        public void SetMessage(string argText)
        {
            if (m_txtMessage == null)
                return;

            ObvaTro.TextEx.SetLocalizedText(m_txtMessage, argText);
        }

        public void SetMessage(string argText, string argFormat)
        {
            if (m_txtMessage == null)
                return;

            ObvaTro.TextEx.SetLocalizedTextFormat(m_txtMessage, argText, argFormat);
        }

        /// <summary>
        /// Chooses the row kind from the reward type. For a currency, rewardID is cast to CURRENCY.
        /// For an equipment item, the same table entry is added once per unit. For a unit card, one
        /// row carries the count. Any other type adds nothing.
        /// </summary>
        private void AddRewardData(RewardData argRewardData)
        {
            if (argRewardData.type == REWARD_TYPE.CURRENCY)
            {
                AddRewardCurrency(new CurrencyAmount((CURRENCY)argRewardData.rewardID, argRewardData.rewardAmount));
            }
            else if (argRewardData.type == REWARD_TYPE.EQUIP_ITEM)
            {
                // The amount is cast to int once, which truncates it. For example, 3 gives three
                // identical equipment rows, 2.7 gives two rows, and 0 or a negative amount gives
                // none.
                for (int i = 0, n = (int)argRewardData.rewardAmount; i < n; ++i)
                {
                    AddRewardEquipItem(EquipItemData.GetTableData(argRewardData.rewardID));
                }
            }
            else if (argRewardData.type == REWARD_TYPE.UNIT_CARD)
            {
                AddRewardUnitCard(NArtifact.GetTableData(argRewardData.rewardID), (int)argRewardData.rewardAmount);
            }
        }

        /// <summary>
        /// Reads exactly the three reward slots 0, 1 and 2. Empty slots are dropped by
        /// AddRewardCurrency, so a coupon with one reward shows one row.
        /// </summary>
        private void OnCouponRewarded(string argCouponID, ObvaTro.InCouponData argCouponData)
        {
            if (argCouponData == null)
                return;

            ClearRewards();

            SetTitle("쿠폰 보상");
            SetMessage("쿠폰 보상을 획득하였습니다.");

            AddRewardCurrency(
                NCouponManager.GetReward(argCouponData, 0), 
                NCouponManager.GetReward(argCouponData, 1), 
                NCouponManager.GetReward(argCouponData, 2));

            Open();
        }

        /// <summary>
        /// Converts every attachment to a currency amount and keeps only the non-empty ones. If
        /// none remain, it returns before clearing, so the dialog is left as it was.
        /// </summary>
        private void OnFirebaseCouponRewarded(ObvaTro.FirebaseCouponData argCouponData)
        {
            if (argCouponData == null)
                return;

            if (argCouponData.attachments == null)
                return;

            List<CurrencyAmount> attachments = new List<CurrencyAmount>();
            foreach (var elem in argCouponData.attachments)
            {
                var amount = NMailManager.GetCurrencyAmount(elem);
                if (amount.isEmpty)
                    continue;

                attachments.Add(amount);
            }

            if (attachments.Count <= 0)
                return;

            ClearRewards();

            SetTitle("쿠폰 보상");
            SetMessage(argCouponData.name, "[{0}] 쿠폰 보상을 획득하였습니다.");

            AddRewardCurrency(attachments.ToArray());

            Open();
        }

        /// <summary>
        /// Fills in the rewards but does not open the dialog; it is shown later by OnExitStage. If
        /// the raid data is null, "Boss" is used as the name in the message.
        /// </summary>
        private void OnRaidRewarded(NRaidData argRaidData, List<TreasureData> argTreasureData)
        {
            if (argTreasureData == null)
                return;

            string stageName = "Boss";
            if (argRaidData != null)
            {
                stageName = argRaidData.name;
            }

            ClearRewards();


            SetTitle("보스 퇴치 보상");
            SetMessage(stageName, "[{0}] 보스를 물리치고 보상을 획득하였습니다.");

            foreach (var elem in argTreasureData)
            {
                if (elem == null)
                    continue;

                AddRewardData(elem.rewardData);
            }

            // The dialog stays closed until the player leaves the raid stage.
            m_bReadyReward = true;
        }


        /// <summary>
        /// The stage name comes from the dungeon's group in the dungeon list table. If the stage or
        /// its group is missing, "Dungeon" is used instead.
        /// </summary>
        private void OnDungeonRewarded(NDungeonStageData argDungeonStageData, List<RewardData> argRewardList, bool argCompleteNow)
        {
            if (argRewardList == null)
                return;

            string stageName = "Dungeon";
            if (argDungeonStageData != null)
            {
                NDungeonListData group = NDungeonListData.GetTableData(argDungeonStageData.groupID);
                if (group != null)
                {
                    stageName = group.dungeonName;
                }
            }

            ClearRewards();

            SetTitle("던전 클리어");
            SetMessage(stageName, "[{0}] 클리어 보상을 획득하였습니다.");

            if (argRewardList != null)
            {
                foreach (var elem in argRewardList)
                {
                    AddRewardData(elem);
                }
            }
            
            // True opens the dialog now. False stages it, like a raid, so it opens when the player
            // exits the stage.
            if(argCompleteNow)
            {
                // 지금 바로 보상수령을 받으면
                Open();
            }
            else
            {
                // 잠시 대기
                m_bReadyReward = true;
            }

        }

        /// <summary>
        /// Follows the same filtering as OnFirebaseCouponRewarded: mail with no convertible
        /// attachment leaves the dialog untouched and closed.
        /// </summary>
        private void OnReceivedMail(ObvaTro.FirebaseMailData argMailData)
        {
            if (argMailData == null)
                return;

            if (argMailData.attachments == null)
                return;

            List<CurrencyAmount> attachments = new List<CurrencyAmount>();
            foreach (var elem in argMailData.attachments)
            {
                var amount = NMailManager.GetCurrencyAmount(elem);
                if (amount.isEmpty)
                    continue;

                attachments.Add(amount);
            }

            if (attachments.Count <= 0)
                return;

            ClearRewards();

            SetTitle("우편물 수령");

            // 제목
            string mailTitle = argMailData.title;
            SetMessage(mailTitle,"[{0}] 우편 보상을 수령하였습니다.");

            // 보상
            AddRewardCurrency(attachments.ToArray());

            Open();
        }

        /// <summary>
        /// Reacts only to doubled collections. UINoticeReward also listens to this event and shows
        /// a notice for every collection.
        /// </summary>
        private void OnCollectStorage(List<CurrencyAmount> argAmounts, bool argDouble)
        {
            if (argAmounts == null)
                return;

            if (!argDouble)
                return;

            ClearRewards();

            SetTitle("점령지 이중과세");
            SetMessage("점령지 세금을 두배로 수령하였습니다.");

            AddRewardCurrency(argAmounts.ToArray());

            Open();
        }

        /// <summary>
        /// Shows the attendance reward list as it is. An empty list still opens the dialog with no
        /// rows.
        /// </summary>
        private void OnAttendDayBeginner(BeginnerAttendanceData argAttendData)
        {
            if (argAttendData == null)
                return;

            List<CurrencyAmount> attachments = argAttendData.rewards;
            if (attachments == null)
                return;

            ClearRewards();

            SetTitle("초보자 출석 보상");
            SetMessage("매일 출석해서 더 큰 보상을 받으세요!");

            AddRewardCurrency(attachments.ToArray());

            Open();
        }

        /// <summary>
        /// Returns without showing anything if the mission is not in the pass table. Null rewards
        /// still open the dialog with only the title and message.
        /// </summary>
        private void OnCastlePassRewarded(int argMissionID, bool argFree, List<RewardData> argRewards)
        {
            PassMissionData passData = PassMissionData.GetTableData(argMissionID);
            if (passData == null)
                return;

            ClearRewards();

            SetTitle("캐슬패스 보상");
            SetMessage("캐슬패스를 완료하여 보상을 받았습니다!");

            if (argRewards != null)
            {
                foreach (var elem in argRewards)
                {
                    AddRewardData(elem);
                }
            }

            Open();
        }

        /// <summary>
        /// Shows one gold row. The message holds yesterday's attendee count, taken from
        /// lastAttendNo. Gold of zero or less shows nothing.
        /// </summary>
        private void OnGuildAttendRewarded(RecvGuildAttend argRecvGuildAttend, double argRewardGold)
        {
            if (argRecvGuildAttend == null)
                return;

            if (argRewardGold <= 0)
                return;

            ClearRewards();

            // 어제 인원수
            SetTitle("길드 출석 보상");
            SetMessage(argRecvGuildAttend.lastAttendNo.ToString(), "어제 길드원 {0}명의 출석에 대한 보상을 받았습니다.");

            // 보상
            AddRewardCurrency(new CurrencyAmount(CURRENCY.GOLD, argRewardGold));

            Open();
        }

        /// <summary>
        /// Only exits from raid or dungeon stages count here, and the dialog opens only if rewards
        /// were staged for it.
        /// </summary>
        private void OnExitStage(IStageData argStageData)
        {
            if (argStageData is NRaidData || argStageData is NDungeonStageData)
            {
                if (m_bReadyReward)
                {
                    Open();
                }
            }
        }

        /// <summary>
        /// Removes exactly the handlers that Start added, so the static events stop calling into
        /// this destroyed popup.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            ObvaTro.CouponManager.onCouponRewarded.Delete(OnCouponRewarded);
            ObvaTro.FirebaseCouponBox.onFirebaseCouponRewarded.Delete(OnFirebaseCouponRewarded);
            ObvaTro.FirebaseCloudMailBox.onReceivedMail.Delete(OnReceivedMail);
            NRaidManager.onRaidRewarded.Delete(OnRaidRewarded);
            NDungeonManager.onDungeonRewarded.Delete(OnDungeonRewarded);
            NConquestManager.onCollectStorage.Delete(OnCollectStorage);
            AttendanceManager.onAttendDayBeginner.Delete(OnAttendDayBeginner);
            MissionManager.onCastlePassRewarded.Delete(OnCastlePassRewarded);
            NetworkManager.onGuildAttend.Delete(OnGuildAttendRewarded);

            NGameController.onExitStage.Delete(OnExitStage);
        }

        /// <summary>
        /// Subscribes to every reward event, then hides the popup until the first reward arrives.
        /// </summary>
        void Start()
        {
            ObvaTro.CouponManager.onCouponRewarded.Add(OnCouponRewarded);
            ObvaTro.FirebaseCouponBox.onFirebaseCouponRewarded.Add(OnFirebaseCouponRewarded);
            ObvaTro.FirebaseCloudMailBox.onReceivedMail.Add(OnReceivedMail);
            NRaidManager.onRaidRewarded.Add(OnRaidRewarded);
            NDungeonManager.onDungeonRewarded.Add(OnDungeonRewarded);
            NConquestManager.onCollectStorage.Add(OnCollectStorage);
            AttendanceManager.onAttendDayBeginner.Add(OnAttendDayBeginner);
            MissionManager.onCastlePassRewarded.Add(OnCastlePassRewarded);
            NetworkManager.onGuildAttend.Add(OnGuildAttendRewarded);

            NGameController.onExitStage.Add(OnExitStage);

            CloseSilently();
        }

        /// <summary>
        /// Clears the staged flag before opening, so a later stage exit does not open the same
        /// rewards a second time.
        /// </summary>
        public override void Open(ObvaTro.EventEx.On onClose = null)
        {
            m_bReadyReward = false;
            base.Open(onClose);
        }
    }
}
