/*
 * Child factory specialised to spawn damage meter rows; it adds no members of its own.
 */
using ObvaTro;

namespace FenbeTia
{
    public class UIDamageMeterItemMaker : ChildMakerBehaviour<UIDamageMeterItem>
    {
    }
}
