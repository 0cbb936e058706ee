/*
 * Popup that follows the shared shop tab selection. For a tab listed in m_eShowTabs it rebuilds
 * its rows from that tab's products and opens; for any other tab it closes.
 */
using ObvaTro;
using System.Collections.Generic;
using UnityEngine;

namespace FenbeTia
{
    public class UIShopList : UIPopupBase
    {
        [SerializeField] private UIShopItemMaker m_itemMaker = null;
        [SerializeField] private SHOP_TAB[] m_eShowTabs = null;

        private void ListShopItems(IEnumerable<NShopData> argShopItems)
        {
            if (m_itemMaker == null)
            {
                return;
            }

            // Children are cleared before the null check, so a null product list leaves the popup
            // empty rather than showing stale rows; null entries are skipped.
            m_itemMaker.ClearChildren();
            if (argShopItems == null)
            {
                return;
            }

            foreach (var shopProduct in argShopItems)
            {
                if (shopProduct == null)
                {
                    continue;
                }

                var uiProduct = m_itemMaker.CreateChild();
                if (uiProduct != null)
                {
                    uiProduct.SetProduct(shopProduct);
                }
            }
        }

        private void OnSelectedTab(SHOP_TAB argShopTab)
        {
            if (!m_eShowTabs.SafeContains(argShopTab))
            {
                Close();
                return;
            }
            ListShopItems(NShopData.GetTabProducts((int)argShopTab));
            Open();
        }
        protected override void OnDestroy()
        {
            // The tab observer is removed after the base cleanup, so this popup no longer reacts
            // to tab changes.
            base.OnDestroy();
            UIShopTabButton.selectedTab.DelObserver(OnSelectedTab);
        }

        #region Msgs
        private void Start()
        {
            UIShopTabButton.selectedTab.AddObserver(OnSelectedTab, true);
        }


        #endregion
    }
}
