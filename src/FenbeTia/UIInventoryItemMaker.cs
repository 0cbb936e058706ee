/*
 * Binds the child-maker base to UIInventoryItem rows used by UIInventory.
 */
using ObvaTro;

namespace FenbeTia
{
	public class UIInventoryItemMaker : ChildMakerBehaviour<UIInventoryItem>
	{
	}
}
