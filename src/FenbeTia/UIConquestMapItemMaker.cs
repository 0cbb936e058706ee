/*
 * Child factory specialised to spawn UIConquestMapItem instances; it adds no members of its own.
 */
using ObvaTro;

namespace FenbeTia
{
	public class UIConquestMapItemMaker : ChildMakerBehaviour<UIConquestMapItem>
	{
		
	}
}
