/*
 * Tab button group whose selected value is a UIDamageMeter.TAB; UIDamageMeter observes its
 * selectedTab.
 */
using ObvaTro;

namespace FenbeTia
{
    public class UIDamageMeterTab : UIButtonTab<UIDamageMeterTab, UIDamageMeter.TAB>
    {
    }
}
