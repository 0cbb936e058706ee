/*
 * One confirmation popup serves three actions: buying a shop product, selling an equipment item,
 * and resetting a raid's daily entry count. Each path validates its table data, fills the title,
 * message and price, and stores its confirm action in m_onYes. OnClickYes runs that action and
 * then requests closing. Buying starts through the overridden Open. Selling and raid resets arrive
 * through events that Start subscribes to and OnDestroy removes.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using ObvaTro;

namespace FenbeTia
{
    public class UIDialogBuyConfirm : UIPopupGlobal<UIDialogBuyConfirm, int>
    {
        [UnityEngine.SerializeField]
        private Text m_txtTitle;
        [UnityEngine.SerializeField]
        private Text m_txtMessage;
        [UnityEngine.SerializeField]
        private UICurrencyAmount m_uiPrice;

        /// <summary>
        /// Action run by OnClickYes; each setup path overwrites it, so it always holds the action
        /// of the last setup.
        /// </summary>
        private ObvaTro.EventEx.On m_onYes;

        /// <summary>
        /// Set only after Initialize's checks pass, and read again by OnClickBuyYes.
        /// </summary>
        private int m_iShopID;


        /// <summary>
        /// Both SetTitle and SetMessage overloads return silently when their Text reference is
        /// unassigned.
        /// </summary>
        private void SetTitle(string argText)
        {
            if (m_txtTitle == null)
                return;

            m_txtTitle.SetLocalizedText(argText);
        }

        private void SetTitle(string argText, string argFormat)
        {
            if (m_txtTitle == null)
                return;

            m_txtTitle.SetLocalizedTextFormat(argText, argFormat);
        }

        private void SetMessage(string argText)
        {
            if (m_txtMessage == null)
                return;

            m_txtMessage.SetLocalizedText(argText);
        }

        private void SetMessage(string argText, string argFormat)
        {
            if (m_txtMessage == null)
                return;

            m_txtMessage.SetLocalizedTextFormat(argText, argFormat);
        }

        /// <summary>
        /// Returns false without changing any field if the product row is missing, the product is
        /// not purchasable for quantity 1, or the user lacks the money for its price. Only then
        /// does it record the id and fill the texts.
        /// </summary>
        public bool Initialize(int argShopID)
        {
            NShopData data = NShopData.GetTableData(argShopID);
            if (data == null)
                return false;

            if (NShopManager.IsPurchasable(data, 1, false) == false)
                return false;

            if (NUserManager.HasEnoughMoney(data.price, true) == false)
                return false;

            m_iShopID = data.Id;

            SetTitle("구매 확인");
            SetMessage(data.productName, "[{0}] 상품을 구매하시겠습니까?");

            if (m_uiPrice != null)
                m_uiPrice.SetAmount(data.price);

            m_onYes = OnClickBuyYes;

            return true;
        }

        /// <summary>
        /// Initialize runs before base.Open, so a product that fails validation never shows the
        /// popup, and the caller receives null.
        /// </summary>
        public override UIDialogBuyConfirm Open(int argInfo, EventEx.On onClose = null)
        {
            if (Initialize(argInfo) == false)
                return null;

            return base.Open(argInfo, onClose);
        }

        /// <summary>
        /// Looks the stored id up again and skips the purchase request if it no longer resolves to
        /// a table row.
        /// </summary>
        private void OnClickBuyYes()
        {
            var data = NShopData.GetTableData(m_iShopID);
            if (data == null)
                return;

            NShopManager.ReqBuyProduct(m_iShopID);
        }

        /// <summary>
        /// Closes the dialog even when no action is stored.
        /// </summary>
        public void OnClickYes()
        {
            if (m_onYes != null)
                m_onYes();

            ReqClose();
        }

        #region 장비 판매

        /// <summary>
        /// Equipment id to sell, read later by OnClickSellEquipItem.
        /// </summary>
        private string m_szEquipUniqueID = string.Empty;
        /// <summary>
        /// Static, so AskSellEquipItem can reach the instance that subscribed in Start without
        /// holding a reference to it.
        /// </summary>
        private static EventEx.TypeCheck<UIDialogBuyConfirm, string, EventEx.On> s_onAskSellEquipItem;

        /// <summary>
        /// Removes both handlers so neither event can call back into a destroyed dialog.
        /// </summary>
        protected override void OnDestroy()
        {
            s_onAskSellEquipItem.Delete(OpenSellEquipItem);
            NRaidManager.onNotEnoughEntryCount.Delete(OnNotEnoughRaidEntryCount);

            base.OnDestroy();
        }

        /// <summary>
        /// Subscribes first, then closes silently, so the dialog starts hidden but still receives
        /// sell and raid requests.
        /// </summary>
        private void Start()
        {
            s_onAskSellEquipItem.Add(OpenSellEquipItem);
            NRaidManager.onNotEnoughEntryCount.Add(OnNotEnoughRaidEntryCount);

            CloseSilently();
        }
        
        public static void AskSellEquipItem(string argEquipUniqueID, EventEx.On onClose = null)
        {
            s_onAskSellEquipItem.Call(argEquipUniqueID, onClose);
        }

        /// <summary>
        /// Needs the user's item, its equipment row and its upgrade row. The gold sell price comes
        /// from the upgrade row's price data for the item's grade.
        /// </summary>
        private bool InitSellEquipItem(string argEquipUniqueID)
        {
            UserEquipItem userEquipItem = NItemManager.GetUserEquipItem(argEquipUniqueID);
            if (userEquipItem == null)
                return false;

            EquipItemData equipItemData = EquipItemData.GetTableData(userEquipItem.equipID);
            if (equipItemData == null)
                return false;

            EquipUpgradeData equipUpgradeData = EquipUpgradeData.GetTableData(userEquipItem.upgrade);
            if (equipUpgradeData == null)
                return false;

            m_szEquipUniqueID = argEquipUniqueID;

            SetTitle("판매 확인");
            SetMessage(equipItemData.itemName, "[{0}] 상품을 판매하시겠습니까?");

            if (m_uiPrice != null)
                m_uiPrice.SetAmount(CURRENCY.GOLD, equipUpgradeData.GetPriceData(equipItemData.grade).sellGold);

            m_onYes = OnClickSellEquipItem;

            return true;
        }

        private void OnClickSellEquipItem()
        {
            NItemManager.ReqSellEquipItem(m_szEquipUniqueID);
        }

        /// <summary>
        /// Calls the base Open overload that takes only onClose, then returns this instead of its
        /// result.
        /// </summary>
        public UIDialogBuyConfirm OpenSellEquipItem(string argEquipUniqueID, EventEx.On onClose = null)
        {
            if (InitSellEquipItem(argEquipUniqueID) == false)
                return null;

            base.Open(onClose);

            return this;
        }



        #endregion 장비 판매




        #region 보스 도전 횟수 갱신 요청 확인

        /// <summary>
        /// The gem price depends on how many resets the record already has. The lambda captures
        /// argRaidID, so Yes resets that raid. The dialog opens without an onClose callback.
        /// </summary>
        private void OnNotEnoughRaidEntryCount(int argRaidID)
        {
            NRaidData raidData = NRaidData.GetTableData(argRaidID);
            if (raidData == null)
                return;

            UserRaidRecord raidRecord = NRaidManager.GetRaidRecord(argRaidID, false);
            if (raidRecord == null)
                return;

            SetTitle("보스 도전 횟수 부족");
            SetMessage(raidData.name, "[{0}] 도전 횟수를 초기화 하시겠습니까?");

            if(m_uiPrice != null)
                m_uiPrice.SetAmount(CURRENCY.GEM, (double)NRewardSettings.data.GetRaidEntryResetPrice(raidRecord.resetCount));

            m_onYes = () =>
            {
                NRaidManager.ReqResetDailyEntryCount(argRaidID);
            };

            base.Open();
        }


        #endregion 보스 도전 횟수 갱신 요청 확인
    }
}
