/*
 * Animation name and base speed; ActionBehaviourAnimation divides the speed by the attack speed
 * multiplier.
 */
namespace FenbeTia
{
    public class AnimationDescription
    {
        public string Name;
        public float Speed;
    }
}
