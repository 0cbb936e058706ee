/*
 * Child factory specialised to spawn UIDungeonItem instances; it adds no members of its own.
 */
using ObvaTro;

namespace FenbeTia
{
	public class UIDungeonItemMaker : ChildMakerBehaviour<UIDungeonItem>
	{
		
	}
}
