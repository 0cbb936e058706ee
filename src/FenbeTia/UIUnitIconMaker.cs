/*
 * Binds the generic child maker to UIUnitIcon, with no added behaviour.
 */
using ObvaTro;


namespace FenbeTia
{
    public class UIUnitIconMaker : ChildMakerBehaviour<UIUnitIcon>
    {
        
    }

}
