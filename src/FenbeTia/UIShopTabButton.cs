/*
 * Tab buttons over SHOP_TAB; their shared selectedTab drives UIShopList.
 */
using ObvaTro;

namespace FenbeTia
{
    public class UIShopTabButton : UIButtonTabGroup<UIShopTabButton, SHOP_TAB> { }
}
