/*
 * Tab group whose selected value is an EQUIP_GRADE, observed by UIInventory.
 */
using ObvaTro;

namespace FenbeTia
{
	public class UIInventoryTab : UIButtonTab<UIInventoryTab, EQUIP_GRADE>
	{
	}
}
