/*
 * Picks Count random targets through TargetingHelper; Exclude, actor and position are not used.
 */
using System.Collections.Generic;

namespace FenbeTia
{
    public class TargetFilterRandom : TargetFilter
    {
        public int Count = 1;

        public TargetFilterRandom()
            : base()
        {

        }

        protected override void FilterInternal_op(NUnitObject actor, List<NUnitObject> targets, UnityEngine.Vector3? position = null)
        {
            // Values below 1 are raised to 1 and stored back, so a Count of 0 becomes 1 for this
            // call and later ones.
            if (Count < 1)
                Count = 1;

            // The helper trims the list in place; nothing is returned to use here.
            TargetingHelper.GetRandomTarget_op(targets, Count);
        }

        protected override IEnumerable<NUnitObject> FilterInternal(NUnitObject actor, IEnumerable<NUnitObject> targets, UnityEngine.Vector3? position = null)
        {
            // A null input returns null before Count is adjusted.
            if (targets == null)
                return null;

            if (Count < 1)
                Count = 1;

            return TargetingHelper.GetRandomTarget(targets, Count);
        }
    }
}
