/*
 * Child factory for skill tabs, adding nothing to ChildMakerBehaviour.
 */
using UnityEngine;
using UnityEngine.UI;
using ObvaTro;

namespace FenbeTia
{
    public class UIUnitDetailSkillTabMaker : ChildMakerBehaviour<UIUnitDetailSkillTab>
    {
    }
}
