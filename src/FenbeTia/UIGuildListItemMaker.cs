/*
 * Binds ChildMakerBehaviour to UIGuildListItem so that CreateChild yields list rows.
 */
using UnityEngine;
using ObvaTro;

namespace FenbeTia
{
	public class UIGuildListItemMaker : ChildMakerBehaviour<UIGuildListItem>
	{
	}
}
