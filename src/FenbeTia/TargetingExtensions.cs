/*
 * Adds SelectTargetables, a lazy filter that keeps units that are neither dead nor despawned and
 * are marked targetable.
 */
using System.Collections.Generic;
using System.Linq;

namespace FenbeTia
{
    public static class TargetingExtensions
    {
        public static IEnumerable<NUnitObject> SelectTargetables(this IEnumerable<NUnitObject> targets)
        {
            return targets.Where(m => !(m.IsDeadOrDespawned) && (m.IsTargetable));
        }
    }
}
