/*
 * Keeps targets whose OriginalUnitId appears in Ids; IdCount is never read.
 */
using System.Linq;

namespace FenbeTia
{
    public class TargetFilterTableId : TargetFilter
    {
        public int IdCount;
        public int[] Ids;

        public TargetFilterTableId()
            : base()
        {
        }

        protected override bool Predicate(NUnitObject actor, NUnitObject target)
        {
            // Contains is a linear LINQ search over the array.
            return Ids.Contains(target.OriginalUnitId);
        }
    }
}
