using ObvaTro;

namespace FenbeTia
{
/// <summary>
/// Creates the UIBattleUnitDeployItem rows for the deployment list.
/// </summary>
public class UIBattleUnitDeployItemMaker : ChildMakerBehaviour<UIBattleUnitDeployItem>
{
} // class UIBattleUnitDeployItemMaker
} // namespace FenbeTia
