/*
 * Base filter that keeps the targets for which Predicate holds, or removes them when Exclude is
 * set. Subclasses either override Predicate, or override FilterInternal and FilterInternal_op to
 * select targets their own way, in which case Predicate is not used. The default Predicate is
 * false, so a plain TargetFilter keeps nothing, or everything with Exclude.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace FenbeTia
{
    public class TargetFilter
    {
        public bool Exclude;

        public void Filter_op(NUnitObject actor, List<NUnitObject> targets, Vector3? position)
        {
            // An empty list skips the subclass logic entirely.
            if(targets.Count > 0)
                FilterInternal_op(actor, targets, position);
        }
        
        protected virtual void FilterInternal_op(NUnitObject actor, List<NUnitObject> targets,
            Vector3? position = null)
        {
            // Reverse iteration keeps indices valid while removing.
            for (int i = targets.Count - 1; i >= 0; --i)
            {
                NUnitObject target = targets[i];
                if (Exclude)
                {
                    if (Predicate(actor, target))
                        targets.RemoveAt(i);
                }
                else
                {
                    if (!Predicate(actor, target))
                        targets.RemoveAt(i);
                }
            }
        }


        //PositionParam is only current for FilterInBoxFromPosition
        public IEnumerable<NUnitObject> Filter(NUnitObject actor, IEnumerable<NUnitObject> targets, Vector3? position)
        {
            return targets != null ? FilterInternal(actor, targets, position) : null;
        }
        
        protected virtual IEnumerable<NUnitObject> FilterInternal(NUnitObject actor, IEnumerable<NUnitObject> targets, Vector3? position = null)
        {
            // Lazy: Predicate runs when the result is enumerated, not when Filter returns.
            return targets.Where(target => Exclude ? !Predicate(actor, target) : Predicate(actor, target));
        }

        protected virtual bool Predicate(NUnitObject actor, NUnitObject target)
        {
            return false;
        }
    }
}
