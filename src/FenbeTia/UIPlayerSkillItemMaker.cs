/*
 * Child maker whose children are UIPlayerSkillItem components.
 */
using ObvaTro;

namespace FenbeTia {
    public class UIPlayerSkillItemMaker : ChildMakerBehaviour<UIPlayerSkillItem> {
    }
}
