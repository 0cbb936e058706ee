/*
 * Small minion; inherits all behaviour from NUnitMinion unchanged.
 */
namespace FenbeTia
{
    public class NUnitMinionSmall : NUnitMinion
    {
    }
}
