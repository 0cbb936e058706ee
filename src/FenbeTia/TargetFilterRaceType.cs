/*
 * Keeps targets that are targetable and whose UnitRaceType IsBelongTo the configured flag. Exclude
 * is not consulted on either path, and non-targetable units are dropped even when their race
 * matches.
 */
using System.Collections.Generic;
using System.Linq;

namespace FenbeTia
{
    public class TargetFilterRaceType : TargetFilter
    {
        public UnitRaceTypeFlag UnitRaceType;

        public TargetFilterRaceType()
            : base()
        {

        }

        protected override void FilterInternal_op(NUnitObject actor, List<NUnitObject> targets, UnityEngine.Vector3? position = null)
        {
            int count = targets.Count;
            for (int i = count - 1; i >= 0; i--)
            {
                NUnitObject t = targets[i];
                // A unit is removed if either check fails, so a matching race does not save a
                // non-targetable unit.
                if (!t.IsTargetable || !t.UnitRaceType.IsBelongTo(UnitRaceType))
                    targets.RemoveAt(i);
            }
        }

        protected override IEnumerable<NUnitObject> FilterInternal(NUnitObject actor, IEnumerable<NUnitObject> targets, UnityEngine.Vector3? position = null)
        {
            // Lazy: targetability and race are read only when the caller enumerates the result.
            IEnumerable<NUnitObject> result = targets.Where(t => t.IsTargetable && t.UnitRaceType.IsBelongTo(UnitRaceType));
            return result;
        }
    }
}
