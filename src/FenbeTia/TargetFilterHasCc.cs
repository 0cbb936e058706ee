/*
 * Matches targets under the given crowd-control type. IsExist false and Exclude each invert the
 * test.
 */
namespace FenbeTia
{
    public class TargetFilterHasCc : TargetFilter
    {
        public CrowdControlType CcType;
        public bool IsExist = true;

        protected override bool Predicate(NUnitObject actor, NUnitObject target)
        {
            return IsExist ? target.HasCc(CcType) : !target.HasCc(CcType);
        }
    }
}
