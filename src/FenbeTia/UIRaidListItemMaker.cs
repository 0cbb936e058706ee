/*
 * Child maker whose children are UIRaidListItem components.
 */
using ObvaTro;

namespace FenbeTia {
    public class UIRaidListItemMaker : ChildMakerBehaviour<UIRaidListItem> { }
}
