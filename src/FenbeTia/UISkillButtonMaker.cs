/*
 * Typed ChildMakerBehaviour that the board uses to create UISkillButton children.
 */
using ObvaTro;
using UnityEngine;
using UnityEngine.UI;

namespace FenbeTia
{
    public class UISkillButtonMaker : ChildMakerBehaviour<UISkillButton>
    {
    }

}
