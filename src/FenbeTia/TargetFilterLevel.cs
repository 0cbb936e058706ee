/*
 * Keeps targets whose UnitLevel lies between MinimumLevel and MaximumLevel inclusive, where a
 * bound of 0 leaves that side open.
 */
namespace FenbeTia
{
    public class TargetFilterLevel : TargetFilter
    {
        public byte MinimumLevel;
        public byte MaximumLevel;

        public TargetFilterLevel()
            : base()
        {
        }

        protected override bool Predicate(NUnitObject actor, NUnitObject target)
        {
            // A byte is never negative, so the <= 0 checks match only 0.
            return
                (MinimumLevel <= 0 || target.UnitLevel >= MinimumLevel) &&
                    (MaximumLevel <= 0 || target.UnitLevel <= MaximumLevel);
        }
    }
}
