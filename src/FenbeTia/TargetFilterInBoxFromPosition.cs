/*
 * Keeps targets whose ground position (x, z) lies inside a Width by Height rectangle centred on a
 * supplied position and rotated by Direction, or drops them when Exclude is set. The rectangle is
 * turned into a polygon once per call and each target is tested against it. If no position is
 * given, the result is empty whatever Exclude says. The in-place list path and the lazy LINQ path
 * share the same test.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace FenbeTia
{
    public class TargetFilterInBoxFromPosition : TargetFilter
    {
        public float Width;  // 사각형 가로
        public float Height;  // 사각형 세로
        public Vector3 Direction; // Direction

        public TargetFilterInBoxFromPosition()
            : base()
        {
        }

        /// <summary>
        /// The position argument is not read here; only the prebuilt polygon and the target's x and
        /// z decide the result.
        /// </summary>
        private bool PredicateInBox(Vector2[] boxPolygon, NUnitObject target, Vector3? position = null)
        {
            // z축을 2D Rect의 y축으로 사용
            Vector2 target2DPos = new Vector2(target.Position.x, target.Position.z);
            return UnityUtility.IsPointInPolygon(boxPolygon, target2DPos);
        }

        protected override void FilterInternal_op(NUnitObject actor, List<NUnitObject> targets, Vector3? position = null)
        {
            // Without a centre there is no box, so the list is emptied even in Exclude mode.
            if (!position.HasValue)
            {
                targets.Clear();
                return;
            }
            Vector3 center = position.Value;

            // The polygon is built once here and reused for every target in the loop.
            Vector2[] boxPolygon = UnityUtility.MakePolygonWithRotatedRectInfo(center, Width, Height, Direction);

            int count = targets.Count;
            for (int i = count - 1; i >= 0; i--)
            {
                NUnitObject t = targets[i];
                if (Exclude)
                {
                    if (PredicateInBox(boxPolygon, t, position))
                        targets.RemoveAt(i);
                }
                else
                {
                    if (!PredicateInBox(boxPolygon, t, position))
                        targets.RemoveAt(i);
                }
            }
        }

        protected override IEnumerable<NUnitObject> FilterInternal(NUnitObject actor, IEnumerable<NUnitObject> targets, Vector3? position)
        {
            // An empty array here matches the cleared list of the in-place path.
            if (!position.HasValue)
                return new NUnitObject[] { };

            Vector3 center = position.Value;

            Vector2[] boxPolygon = UnityUtility.MakePolygonWithRotatedRectInfo(center, Width, Height, Direction);
            return targets.Where(target =>
                Exclude ? !(PredicateInBox(boxPolygon, target, position)) : (PredicateInBox(boxPolygon, target, position)));
        }
    }
}
