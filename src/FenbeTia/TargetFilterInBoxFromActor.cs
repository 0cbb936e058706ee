/*
 * Keeps targets whose ground position (x, z) lies inside an axis-aligned Width by Height rectangle
 * centred on the actor, or drops them when Exclude is set. FilterInternal_op edits a list in place
 * and FilterInternal returns a lazy LINQ sequence, and both use the same rectangle test.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace FenbeTia
{
    public class TargetFilterInBoxFromActor : TargetFilter
    {
        public float Width;  // 사각형 가로
        public float Height;  // 사각형 세로

        public TargetFilterInBoxFromActor()
            : base()
        {
        }

        private bool PredicateInBox(Rect rect, NUnitObject actor, NUnitObject target)
        {
            // z축을 2D Rect의 y축으로 사용
            Vector2 target2DPos = new Vector2(target.Position.x, target.Position.z);
            // Rect.Contains counts the minimum edges as inside and the maximum edges as outside,
            // so a target exactly on the far edge is not in the box.
            return rect.Contains(target2DPos);
        }

        protected override void FilterInternal_op(NUnitObject actor, List<NUnitObject> targets, Vector3? position = null)
        {
            Vector3 center = actor.Position;

            // Actor facing is ignored; an actor at x 10, z 4 with Width 6 and Height 2 gives x
            // from 7 to 13 and z from 3 to 5.
            Rect boxRect = new Rect(
                center.x - Width * 0.5f,
                center.z - Height * 0.5f,   // z 축 사용
                Width,
                Height
            );

            int count = targets.Count;
            // Walking backwards lets RemoveAt drop entries without shifting the indices still to
            // be visited.
            for (int i = count - 1; i >= 0; i--)
            {
                NUnitObject t = targets[i];
                if (Exclude)
                {
                    if (PredicateInBox(boxRect, actor, t))
                        targets.RemoveAt(i);
                }
                else
                {
                    if (!PredicateInBox(boxRect, actor, t))
                        targets.RemoveAt(i);
                }
            }
        }

        protected override IEnumerable<NUnitObject> FilterInternal(NUnitObject actor, IEnumerable<NUnitObject> targets, Vector3? position = null)
        {
            Vector3 center = actor.Position;

            Rect boxRect = new Rect(
                center.x - Width * 0.5f,
                center.z - Height * 0.5f,   // z 축 사용
                Width,
                Height
            );

            // The rectangle is fixed when this is called, but target positions are read only when
            // the caller enumerates the result.
            return targets.Where(target =>
                Exclude ? !(PredicateInBox(boxRect, actor, target)) : (PredicateInBox(boxRect, actor, target)));
        }
    }
}
