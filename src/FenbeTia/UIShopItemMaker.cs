/*
 * Child maker through which UIShopList clears and creates UIShopItem rows.
 */
using ObvaTro;
using UnityEngine;

namespace FenbeTia
{
    public class UIShopItemMaker : ChildMakerBehaviour<UIShopItem> { }
}
