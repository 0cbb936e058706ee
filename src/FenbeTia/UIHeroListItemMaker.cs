/*
 * Binds ChildMakerBehaviour to UIHeroListItem rows and adds no members of its own.
 */
using ObvaTro;

namespace FenbeTia
{
	public class UIHeroListItemMaker : ChildMakerBehaviour<UIHeroListItem>
	{
	}
}
