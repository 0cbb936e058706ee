using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace FenbeTia
{
    /// <summary>
    /// Keeps the single unit farthest forward along x for the actor's side. Exclude is not applied:
    /// the result is always that one unit or nothing.
    /// </summary>
    public class TargetFilterFrontTarget : TargetFilter
    {
        private NUnitObject MaxBy(List<NUnitObject> targetList)
        {
            NUnitObject maxEl = null;
            float k = float.MinValue;

            for (var i = 0; i < targetList.Count; i++)
            {
                NUnitObject tE = targetList[i];
                float tK = tE.Position.x;
                
                // Using < rather than <= lets a later unit with the same x win. Of units at x = 4,
                // 4 and 1, the second 4 is chosen.
                if (tK < k)
                    continue;
                
                maxEl = tE;
                k = tK;
            }

            return maxEl;
        }
        
        private NUnitObject MinBy(List<NUnitObject> targetList)
        {
            NUnitObject minEl = null;
            float k = float.MaxValue;

            for (var i = 0; i < targetList.Count; i++)
            {
                NUnitObject tE = targetList[i];
                float tK = tE.Position.x;
                
                // Using > lets a later unit with equal x win, mirroring MaxBy.
                if (tK > k)
                    continue;
                
                minEl = tE;
                k = tK;
            }

            return minEl;
        }
        
        protected override void FilterInternal_op(NUnitObject actor, List<NUnitObject> targets, Vector3? position = null)
        {
            //About the judgment of the left and right sides.
            //left player: The larger x value is the Target.
            //right player: The smaller x, the more it is the Target.
            
            NUnitObject target = 
                actor.TeamSide == TeamSide.PlayerLeft ? 
                    MaxBy(targets) : 
                    MinBy(targets);

            // Any side other than PlayerLeft takes the smallest x.
            targets.Clear();
            
            if(target != null) 
                targets.Add(target);
        }

        protected override IEnumerable<NUnitObject> FilterInternal(NUnitObject actor, IEnumerable<NUnitObject> targets, Vector3? position = null)
        {
            // An empty input gives null, not an empty list, so every later filter yields null as
            // well.
            if (targets == null || !targets.Any())
                return null;
            
            //About the judgment of the left and right sides.
            //left player: The larger x value is the Target.
            //right player: The smaller x, the more it is the Target.
            
            NUnitObject target = actor.TeamSide == TeamSide.PlayerLeft ?
                targets.MaxBy(t => t.Position.x) : targets.MinBy(t => t.Position.x);
            
            return (target != null) ? new [] {target} : null;
        }

    }
}
