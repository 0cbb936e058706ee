/*
 * Three impact strengths, Light to Heavy, with explicit codes zero to two.
 */
namespace ObvaTro
{
    public enum ImpactFeedback
    {
        Light = 0,
        Medium = 1,
        Heavy = 2,
    }
}
