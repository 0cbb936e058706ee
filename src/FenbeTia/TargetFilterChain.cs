/*
 * Builds a chain of hops: starting at the given position, or the actor's position if none is
 * given, it repeatedly takes the nearest remaining candidate within ChainDistance of the previous
 * link and moves there. The result holds the links in hop order, so each unit after the first is
 * measured from the one before it, not from the start.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace FenbeTia
{
    public class TargetFilterChain : TargetFilter
    {
        public float ChainDistance;

        /// <summary>
        /// Scratch buffer owned by this filter instance and cleared on each _op call; two
        /// overlapping calls on the same instance would share it.
        /// </summary>
        private List<NUnitObject> _candidateList = new List<NUnitObject>();
        
        private void MakeCandidateList(List<NUnitObject> targets)
        {
            _candidateList.Clear();
            for (int i = targets.Count, k = 0; k < i; k++)
            {
                var target = targets[k];
                // Dead, despawned or untargetable units cannot be chain links.
                if (!target.IsDeadOrDespawned && target.IsTargetable)
                {
                    _candidateList.Add(target);
                }
            }
        }
        
        protected override void FilterInternal_op(NUnitObject actor, List<NUnitObject> targets, Vector3? position = null)
        {
            MakeCandidateList(targets);
            
            targets.Clear();
            
            Vector3 pos = position.HasValue ? position.Value : actor.Position;

            // Squared, because the helper compares squared distances; ChainDistance 5 gives 25.
            // Despite its name this is the upper bound, and float.MinValue below leaves no lower
            // bound.
            float minDist = ChainDistance * ChainDistance;
            while (true)
            {
                NUnitObject target = TargetingHelper.GetClosestTargetToPosition_op(_candidateList, pos,
                    minimunSqrDistance: float.MinValue, maximunSqrDistance: minDist);
        
                if (target == null) break;
        
                targets.Add(target);
                // Removing the pick keeps a unit from appearing twice in the chain.
                _candidateList.Remove(target);
                // Example with ChainDistance 5, starting at x=0: A at x=3 is picked, then B at x=7
                // is 4 from A and is picked too, although it is 7 from the start.
                pos = target.Position;
            }
        }

        protected override IEnumerable<NUnitObject> FilterInternal(NUnitObject actor, IEnumerable<NUnitObject> targets, Vector3? position = null)
        {
            List<NUnitObject> targetables = targets.SelectTargetables().ToList();
            List<NUnitObject> existTargets = new List<NUnitObject>();
            NUnitObject target = null;
            Vector3 pos = position.HasValue ? position.Value : actor.Position;

            while (true)
            {
                // The previous link is passed as atcor so it is skipped, and existTargets excludes
                // earlier links. On the first pass target is null, so nothing extra is skipped.
                target = GetClosestTargetToPosition(target, pos, targetables, existTargets);

                if (target == null)
                    break;
                
                // Closest distance. If length exceeds length, you do not need to set a chain.
                if (ChainDistance < UnityUtility.GetDistance(pos, target.Position))
                    break;

                // The nearest remaining unit exceeding ChainDistance ends the chain, since every
                // other candidate is at least as far.
                pos = target.Position;
                existTargets.Add(target);
            }

            return existTargets;
        }

        /// <summary>
        /// Linear scan, with a Contains check per candidate. The &gt;= test keeps the first unit
        /// found when distances tie.
        /// </summary>
        public NUnitObject GetClosestTargetToPosition(NUnitObject atcor, Vector3 position, IList<NUnitObject> candidates, List<NUnitObject> existTargets)
        {
            NUnitObject bestTarget = null;
            float closestDistance = float.MaxValue;

            foreach (NUnitObject currentTarget in candidates)
            {
                if (atcor == currentTarget || existTargets.Contains(currentTarget))
                    continue;

                float distance = UnityUtility.GetDistance(currentTarget.Position, position);
                if (distance >= closestDistance)
                    continue;

                bestTarget = currentTarget;
                closestDistance = distance;
            }

            return bestTarget;
        }
    }
}
