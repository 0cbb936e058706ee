/*
 * Child maker whose children are UIRankListItem components.
 */
using ObvaTro;

namespace FenbeTia {
	public class UIRankListItemMaker : ChildMakerBehaviour<UIRankListItem> { }
}
