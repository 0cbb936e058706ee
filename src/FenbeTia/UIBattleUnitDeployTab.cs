/*
 * A deck tab button that, after the base Start, shows the localized name of its DECK_TYPE tab
 * value.
 */
using UnityEngine;
using UnityEngine.UI;
using ObvaTro;

namespace FenbeTia
{
public class UIBattleUnitDeployTab : UIButtonTab<UIBattleUnitDeployTab, DECK_TYPE>
{
    [SerializeField] Text m_txtTabName;

    //--------------------
    //  Life Cycle
    //--------------------
    protected override void Start()
        {
        base.Start();
        if (m_txtTabName != null) {
            m_txtTabName.SetLocalizedText(m_tabValue.GetName());
        }
        }
} // class UIBattleUnitDeployTab
} // namespace FenbeTia
