/*
 * Shop popup opened on a given tab. Open refuses when there is no network connection. Otherwise it
 * stores the requested tab in the shared UIShopTabButton.selectedTab before the base open. The
 * OnSelectedTab observer shows the speed season ticket panel only on PLAY_SPEED and the auto-play
 * panel only on AUTO_STAGE. Two more observers keep the remaining-time labels current. Start
 * registers all three observers and closes the popup silently.
 */
using ObvaTro;
using UnityEngine;

namespace FenbeTia
{
    public class UIShop : UIPopupGlobal<UIShop, SHOP_TAB>
    {
        [SerializeField] private GameObject m_objSpeedSeasonTicket = null;
        [SerializeField] private UITextResize m_txtSpeedSeasonRemainTime = null;
        [SerializeField] private GameObject m_objAutoPlay = null;
        [SerializeField] private UITextResize m_txtAutoPlayRemainTime = null;

        public override UIShop Open(SHOP_TAB argInfo, EventEx.On onClose = null)
        {
            // A null return tells the caller that nothing was opened.
            if (NetworkStatus.CheckNetworkConnection() == false)
                return null;

            // Setting the tab before base.Open means the panels already match the tab when the
            // popup appears.
            UIShopTabButton.selectedTab.value = argInfo;
            return base.Open(argInfo, onClose);
        }

        private void OnSelectedTab(SHOP_TAB argTab)
        {
            m_objSpeedSeasonTicket.SafeSetActive(argTab == SHOP_TAB.PLAY_SPEED);
            m_objAutoPlay.SafeSetActive(argTab == SHOP_TAB.AUTO_STAGE);
        }

        private void OnSpeedSeasonTicketRemainTime(ObvaTro.ObservableType.ObInt argRemainTime)
        {
            if (m_txtSpeedSeasonRemainTime == null)
                return;

            int iRemainTime = (int)argRemainTime;
            // Zero or negative remaining seconds blank the label rather than show a zero time.
            if (iRemainTime > 0)
            {
                m_txtSpeedSeasonRemainTime.SetText(iRemainTime.RemainSecondsToString(TimeFormat.GetFullFormat()));
            }
            else
            {
                m_txtSpeedSeasonRemainTime.SetText(string.Empty);
            }
        }

        private void OnAutoPlayRemainTime(ObvaTro.ObservableType.ObInt argRemainTime)
        {
            if (m_txtAutoPlayRemainTime == null)
                return;

            int iRemainTime = (int)argRemainTime;
            // Same rule as for the speed season ticket: only a positive count is shown.
            if (iRemainTime > 0)
            {
                m_txtAutoPlayRemainTime.SetText(iRemainTime.RemainSecondsToString(TimeFormat.GetFullFormat()));
            }
            else
            {
                m_txtAutoPlayRemainTime.SetText(string.Empty);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            UIShopTabButton.selectedTab.DelObserver(OnSelectedTab);
            NUserManager.speedSeasonTicketRemainTime.DelObserver(OnSpeedSeasonTicketRemainTime);
            NUserManager.autoPlayRemainTime.DelObserver(OnAutoPlayRemainTime);
        }

        private void Start()
        {
            UIShopTabButton.selectedTab.AddObserver(OnSelectedTab, true);
            NUserManager.speedSeasonTicketRemainTime.AddObserver(OnSpeedSeasonTicketRemainTime, true);
            NUserManager.autoPlayRemainTime.AddObserver(OnAutoPlayRemainTime, true);

            CloseSilently();
        }
    }
}
