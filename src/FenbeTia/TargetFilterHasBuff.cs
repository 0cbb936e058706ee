/*
 * Matches targets carrying the named buff. IsExist false inverts the test, and Exclude inverts it
 * again.
 */
namespace FenbeTia
{
    public class TargetFilterHasBuff : TargetFilter
    {
        public string BuffName;
        public bool IsExist = true;

        protected override bool Predicate(NUnitObject actor, NUnitObject target)
        {
            return IsExist ? target.HasBuff(BuffName) : !target.HasBuff(BuffName);
        }
    }
}
