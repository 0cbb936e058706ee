/*
 * Keeps targets that have at least Count living, targetable units within Range of them, or drops
 * them when Exclude is set. IsAlly chooses whether units on the target's own side or the opposing
 * side are counted. Both paths first gather the alive units for each side through NGameController
 * and then run the same per-target count. The in-place path refills two list fields as buffers on
 * every call, while the lazy path fetches fresh collections.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace FenbeTia
{
    /// <summary>
    /// 현재 타겟을 기준으로 Range 내에 해당 개체 수만큼 있을 때 채용
    /// </summary>
    public class TargetFilterUnitCountInRange : TargetFilter
    {
        public float Range;
        public int Count;
        public bool IsAlly;

        /// <summary>
        /// These buffers hold the units gathered by FindAliveUnits_op for the latest in-place call
        /// and are overwritten on the next one.
        /// </summary>
        private List<NUnitObject> leftTeamUnitList = new List<NUnitObject>();
        private List<NUnitObject> rightTeamUnitList = new List<NUnitObject>();

        public TargetFilterUnitCountInRange()
            : base()
        {
        }

        /// <summary>
        /// Sides come from the target, not the actor: with IsAlly set, a PlayerLeft target counts
        /// left-side units. Any side other than PlayerLeft is treated as the right team.
        /// </summary>
        private bool PredicateInRage(NUnitObject target, IList<NUnitObject> leftTeamUnits, IList<NUnitObject> rightTeamUnits)
        {
            IList<NUnitObject> units = null;

            if (IsAlly)
                units = target.TeamSide == TeamSide.PlayerLeft ? leftTeamUnits : rightTeamUnits;
            else
                units = target.TeamSide == TeamSide.PlayerLeft ? rightTeamUnits : leftTeamUnits;

            if (units == null)
                return false;

            // An empty side always fails the test, even when Count is 0 or less.
            if (!units.Any())
                return false;

            // Comparing squared distances avoids a square root per unit; with Range 3 each
            // distance is checked against 9.
            float sqrRange = Range * Range;

            // Every candidate unit is counted, with no early stop; Count 2 passes once two units
            // are within the squared range.
            return units.Count(u =>
            {
                return UnityUtility.GetDistanceSqr(u, target) <= sqrRange;
            })
            >= Count;
        }

        protected override void FilterInternal_op(NUnitObject actor, List<NUnitObject> targets, Vector3? position = null)
        {
            // Both sides are refreshed before the loop, so every target in this call is judged
            // against the same snapshot.
            NGameController.FindAliveUnits_op(leftTeamUnitList, TeamSide.PlayerLeft, UnitObjectTypeFlag.Targetable);
            NGameController.FindAliveUnits_op(rightTeamUnitList, TeamSide.PlayerRight, UnitObjectTypeFlag.Targetable);

            int count = targets.Count;
            for (int i = count - 1; i >= 0; i--)
            {
                NUnitObject t = targets[i];
                if (Exclude)
                {
                    if (PredicateInRage(t, leftTeamUnitList, rightTeamUnitList))
                        targets.RemoveAt(i);
                }
                else
                {
                    if (!PredicateInRage(t, leftTeamUnitList, rightTeamUnitList))
                        targets.RemoveAt(i);
                }
            }
        }

        protected override IEnumerable<NUnitObject> FilterInternal(NUnitObject actor, IEnumerable<NUnitObject> targets, Vector3? position = null)
        {
            // The unit collections are fetched now, but the per-target counts run only when the
            // result is enumerated.
            var leftTeamUnits = NGameController.FindAliveUnits(TeamSide.PlayerLeft, UnitObjectTypeFlag.Targetable);
            var rightTeamUnits = NGameController.FindAliveUnits(TeamSide.PlayerRight, UnitObjectTypeFlag.Targetable);

            return targets.Where(target =>
                Exclude ? !(PredicateInRage(target, leftTeamUnits, rightTeamUnits)) : (PredicateInRage(target, leftTeamUnits, rightTeamUnits)));
        }
    }
}
