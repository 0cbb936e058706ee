/*
 * Fills one shop row from an NShopData entry and keeps it current. SetProduct writes the name,
 * description, icon, outline, price and summed main reward, wires the buy button to either a
 * rewarded-video flow or the purchase dialog, and then calls UpdateRecord. UpdateRecord works out
 * the remaining purchases, whether the row is shown and when it expires. It reruns whenever a
 * matching shop record event arrives or the player's stage changes; both are subscribed in Awake
 * and removed in OnDestroy. Update refreshes the countdown every frame and hides the row once it
 * runs out.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using ObvaTro;
using ObvaTro.ObservableType;
using Text = UnityEngine.UI.Text;
using Image = UnityEngine.UI.Image;
using Button = UnityEngine.UI.Button;

namespace FenbeTia
{
    public class UIShopItem : MonoBehaviour
    {
        [SerializeField] private Text m_txtProductName = null;
        [SerializeField] private Text m_txtDescShort = null;
        [SerializeField] private Text m_txtRemainTime = null;
        [SerializeField] private Image m_imgIcon = null;
        [SerializeField] private Image m_imgReward = null;
        [SerializeField] private Text m_txtRewardAmount = null;
        [SerializeField] private UICurrencyAmount m_uiPrice = null;
        [SerializeField] private Button m_btnBuy = null;
        [SerializeField] private GameObject m_objRemainCount = null;
        [SerializeField] private Text m_txtRemainCount = null;
        [SerializeField] private GameObject m_objAdProduct = null;
        [SerializeField] private Image m_imgOutline = null;
        [SerializeField] private Outline[] m_outlines = null;
        [Serializable]
        public struct Outline
        {
            [UnityEngine.SerializeField] private Sprite m_spriteItem;
            [UnityEngine.SerializeField] private GameObject m_objActive;

            public void Apply(UnityEngine.UI.Image argImage)
            {
                if (argImage != null && m_spriteItem != null)
                {
                    argImage.sprite = m_spriteItem;
                }
                m_objActive.SafeSetActive(true);
            }

            public void Release()
            {
                m_objActive.SafeSetActive(false);
            }
        }
        private int m_iShopID;
        /// <summary>
        /// OnShopRecord also accepts records with this ID, though the refresh still uses the table
        /// data of m_iShopID.
        /// </summary>
        private int m_iPrevID;
        /// <summary>
        /// Stays DateTime.MinValue until a record with a positive buyPeriod sets it in
        /// UpdateRecord.
        /// </summary>
        private DateTime m_dateExpire = DateTime.MinValue;

        public void SetProduct(NShopData argProduct)
        {
            if (argProduct == null) { return; }

            m_iShopID = argProduct.Id;
            m_iPrevID = argProduct.prevID;

            if (m_txtProductName != null) { m_txtProductName.SetLocalizedText(argProduct.productName); }
            if (m_txtDescShort != null)
            {
                if (string.IsNullOrEmpty(argProduct.descriptionShort))
                {
                    m_txtDescShort.ClearText();
                }
                else
                {
                    // The short description is a format string whose argument is the price value
                    // obtained from marketValueMultiplier.
                    m_txtDescShort.SetLocalizedTextFormat(NIapManager.GetPriceValue(argProduct.marketValueMultiplier), argProduct.descriptionShort);
                }
            }
            if (m_imgIcon != null) { m_imgIcon.sprite = NResourceManager.LoadSprite(ResourceCategoryType.IconShop, argProduct.icon); }
            if (m_outlines != null)
            {
                // Only the variant whose index equals argProduct.outline is applied and every
                // other is released, so an index outside the array leaves all variants off.
                for (int i = 0, imax = m_outlines.Length; i < imax; ++i)
                {
                    if (argProduct.outline == i)
                    {
                        m_outlines[i].Apply(m_imgOutline);
                    }
                    else
                    {
                        m_outlines[i].Release();
                    }
                }
            }
            if (m_uiPrice != null) { m_uiPrice.SetAmount(argProduct.price); }
            if (m_txtRewardAmount != null)
            {
                Func<double, string> func = null;
                CURRENCY curType = argProduct.mainRewardType;
                // The formatter depends on the reward type: counted currencies get comma grouping,
                // while time currencies are scaled by the seconds-per-minute constant and shown as
                // remaining time. Any other type leaves func null, so its amount is never
                // displayed.
                switch (curType)
                {
                    case CURRENCY.GOLD:
                    case CURRENCY.PLAYER_EXP:
                    case CURRENCY.MEDAL:
                    case CURRENCY.ITEM_CHEST:
                    case CURRENCY.ITEM_UPGRADE_STONE:
                    case CURRENCY.RAID_KEY:
                    case CURRENCY.GEM:
                        func = (x) => { return x.ToStringWithComma(); };
                        break;

                    case CURRENCY.SPEED_UP:
                        func = (x) => { return ((float)x * ObvaTroConstants.FLOAT_SECONDS_A_MINUTE).RemainSecondsToText(ObvaTro.TimeFormat.GetFullFormat()); };
                        break;

                    case CURRENCY.AUTO_PLAY:
                        {
                            curType = CURRENCY.AUTO_PLAY;
                            func = (x) => { return ((float)x * ObvaTroConstants.FLOAT_SECONDS_A_MINUTE).RemainSecondsToText(ObvaTro.TimeFormat.GetFullFormat()); };
                        }
                        break;
                }

                bool bShow = false;
                if (curType != CURRENCY.NONE)
                {
                    double dAmount = 0;
                    // All rewards of the main type at the current stage are summed; two GOLD
                    // entries of 100 and 50 display as 150 through descriptionFormat, and a total
                    // of zero hides the text.
                    var levelRwards = argProduct.GetLevelRewards(NUserManager.currentStage);
                    for (int i = 0, imax = levelRwards.Length; i < imax; ++i)
                    {
                        if (levelRwards[i].type != curType)
                        {
                            continue;
                        }

                        dAmount += levelRwards[i].amount;
                    }

                    if (dAmount > 0 && func != null)
                    {
                        bShow = true;
                        m_txtRewardAmount.SetLocalizedTextFormat(func(dAmount), argProduct.descriptionFormat);
                    }
                }
                m_txtRewardAmount.gameObject.SetActive(bShow);
            }
            if (m_btnBuy != null)
            {
                // Ad products reuse an existing UIButtonRV or add one. A click opens the video
                // only while the shop manager still allows the ad reward, and the completion
                // callback requests that reward.
                if (argProduct.isAdProduct)
                {
                    var btnRv = m_btnBuy.GetComponent<UIButtonRV>();
                    if (btnRv == null)
                    {
                        btnRv = m_btnBuy.gameObject.AddComponent<UIButtonRV>();
                    }
                    if (btnRv != null)
                    {
                        btnRv.Initialize(OnWatchAdComplete, argProduct.productName);
                    }
                    m_btnBuy.onClick.AddListener(() =>
                    {
                        if (IsAdRewardable())
                        {
                            btnRv.OnClickOpenVideo();
                        }
                    });
                }
                else
                {
                    m_btnBuy.onClick.AddListener(OnClickBuy);
                }
            }
            m_objAdProduct.SafeSetActive(argProduct.isAdProduct);

            UpdateRecord(argProduct, NShopManager.GetShopRecord(m_iShopID));
        }

        private void UpdateRemainTime()
        {
            if (m_txtRemainTime == null)
            {
                return;
            }

            // Unity does not call Update on an inactive object, so once the countdown passes zero
            // and the row hides itself here, it stays hidden until other code activates it again.
            var remainTime = m_dateExpire.Subtract(TimeManager.LocalNow);
            float remainSeconds = (float)remainTime.TotalSeconds;
            if (remainSeconds < 0f)
            {
                gameObject.SetActive(false);
                return;
            }

            m_txtRemainTime.text = remainSeconds.RemainSecondsToText(null);
        }

        private void UpdateRecord(NShopData argShopProduct, ShopRecord argShopRecord)
        {
            if (argShopProduct == null) { return; }

            bool bShowRemainCount = false;
            if (argShopProduct.buyType != BUY_TYPE.NONE)
            {
                bShowRemainCount = true;
                if (m_txtRemainCount != null)
                {
                    int count = 0;
                    // The count comes from NShopManager's record for m_iShopID rather than from
                    // argShopRecord. A limit of 3 with 1 bought renders "2/3" into the localized
                    // format, and daily products use their own format string.
                    var shopRecord = NShopManager.GetShopRecord(m_iShopID);
                    if (shopRecord != null)
                    {
                        count = shopRecord.buyCount;
                    }

                    string localized = "남은횟수 : {0}";
                    if (argShopProduct.buyType == BUY_TYPE.DAILY)
                    {
                        localized = "오늘 남은횟수 : {0}";
                    }
                    localized = StringLocalizer.GetLocalizedString(localized);

                    int remainCount = argShopProduct.buyLimit - count;

                    m_txtRemainCount.SetLocalizedTextFormat(string.Format("{0}/{1}", remainCount, argShopProduct.buyLimit), localized);
                }
            }
            m_objRemainCount.SafeSetActive(bShowRemainCount);

            bool bShowShopItem = false;
            // A row is shown only from its openWave stage onward; after that, ad products always
            // show, while other products also need IsPurchasable to allow one unit.
            if (NUserManager.currentStage >= argShopProduct.openWave)
            {
                if (argShopProduct.isAdProduct)
                {
                    bShowShopItem = true;
                }
                else
                {
                    bShowShopItem = NShopManager.IsPurchasable(argShopProduct, 1, false);
                }
            }

            gameObject.SetActive(bShowShopItem);

            if (argShopRecord != null)
            {
                // Expiry is the record's buy date plus buyPeriod hours, so a purchase at 10:00
                // with a period of 24 expires at 10:00 the next day. Without a record or a
                // positive period, the previous value stays.
                if (argShopProduct.buyPeriod > 0)
                {
                    m_dateExpire = argShopRecord.buyDate.AddHours(argShopProduct.buyPeriod);
                }
            }
        }

        private bool IsAdRewardable()
        {
            return NShopManager.IsAdRewardable(m_iShopID, true);
        }

        #region Event
        public void OnClickBuy()
        {
            UIDialogBuyConfirm.RequestOpen(m_iShopID, null);
        }

        /// <summary>
        /// Invokes the buy button's listeners so that tapping the whole row behaves like the
        /// button, including the ad path.
        /// </summary>
        public void OnClickItem()
        {
            if (m_btnBuy != null)
            {
                m_btnBuy.onClick.Invoke();
            }
        }
        private void OnShopRecord(ShopRecord argShopRecord)
        {
            // Records for other products are ignored, except those carrying the previous product
            // ID.
            if (argShopRecord == null || (argShopRecord.shopID != m_iShopID && argShopRecord.shopID != m_iPrevID))
            {
                return;
            }
            UpdateRecord(NShopData.GetTableData(m_iShopID), argShopRecord);
        }
        public void OnWatchAdComplete()
        {
            NShopManager.ReqRewardAdProduct(m_iShopID);
        }

        public void OnUserStageProgress(ObEncInt argCurrentStage)
        {
            // A stage change can cross openWave, so the row's visibility and record are
            // re-evaluated against the current stage.
            UpdateRecord(NShopData.GetTableData(m_iShopID), NShopManager.GetShopRecord(m_iShopID));
        }

        #endregion

        #region Msgs
        private void OnDestroy()
        {
            ShopRecord.onShopRecord.Delete(OnShopRecord);
            NUserManager.currentStage.DelObserver(OnUserStageProgress);
        }
        private void Awake()
        {
            ShopRecord.onShopRecord.Add(OnShopRecord);
            NUserManager.currentStage.AddObserver(OnUserStageProgress, false);
        }
        private void Update()
        {
            UpdateRemainTime();
        }
        #endregion
    }
}
