using System;
using ObvaTro;
using UnityEngine;

namespace FenbeTia
{
    /// <summary>
    /// Vector, distance and geometry helpers. The battle ground is the x/z plane: a Vector2 made
    /// from a position holds (x, z), and a Vector2 turned back into a position lies at y = 0.
    /// </summary>
    public static class UnityUtility
    {
        private const float NEARLY_EQUAL_EPSILON = 0.0001f;
        // Points of a waypoint arc, the start left out (DOPath starts from where the object is).
        private const int WAYPOINT_COUNT = 10;

        private static Vector2 s_cachedVector2;
        private static Vector3 s_cachedVector3;

        #region Vector
        public static Vector2 MakeCachedVector2(float x, float y)
        {
            s_cachedVector2.Set(x, y);
            return s_cachedVector2;
        }

        public static Vector3 MakeCachedVector3(float x, float y, float z)
        {
            s_cachedVector3.Set(x, y, z);
            return s_cachedVector3;
        }

        public static Vector2 ToVector2(this Vector3 source)
        {
            return new Vector2(source.x, source.z);
        }

        public static Vector3 ToVector3(this Vector2 source)
        {
            return new Vector3(source.x, 0f, source.y);
        }

        /// <summary>
        /// Turns the vector about the y axis; a positive angle turns clockwise seen from above, so
        /// forward (0, 0, 1) by 90 gives right (1, 0, 0).
        /// </summary>
        public static Vector3 GetRotatedVector3(Vector3 source, float degree)
        {
            return Quaternion.Euler(0f, degree, 0f) * source;
        }
        #endregion

        #region Distance and direction
        public static float GetDistance(this Vector3 from, Vector3 to)
        {
            return (to - from).magnitude;
        }

        public static float GetDistance(this NUnitObject from, NUnitObject to)
        {
            return GetDistance(from.Position, to.Position);
        }

        public static float GetDistanceSqr(this Vector3 from, Vector3 to)
        {
            return (to - from).sqrMagnitude;
        }

        public static float GetDistanceSqr(this NUnitObject from, NUnitObject to)
        {
            return GetDistanceSqr(from.Position, to.Position);
        }

        public static float GetPredictedDistance(NUnitObject from, NUnitObject to)
        {
            return GetDistance(from.PredictedPosition, to.PredictedPosition);
        }

        public static float GetPredictedDistanceSqr(NUnitObject from, NUnitObject to)
        {
            return GetDistanceSqr(from.PredictedPosition, to.PredictedPosition);
        }

        public static bool IsInRange(Vector3 from, Vector3 to, float range)
        {
            return GetDistanceSqr(from, to) <= range * range;
        }

        /// <summary>
        /// Unit vector from one point towards the other; zero when they are the same point.
        /// </summary>
        public static Vector3 GetDirection(this Vector3 from, Vector3 to)
        {
            return (to - from).normalized;
        }

        public static Vector2 GetDirection(Vector2 from, Vector2 to)
        {
            return (to - from).normalized;
        }

        public static Vector3 GetDirection(this NUnitObject from, NUnitObject to)
        {
            return GetDirection(from.Position, to.Position);
        }

        /// <summary>
        /// Only the x axis counts: (1, 0, 0) or (-1, 0, 0), zero when both share the same x.
        /// </summary>
        public static Vector3 GetDirectionX(Vector3 from, Vector3 to)
        {
            return new Vector3(to.x - from.x, 0f, 0f).normalized;
        }
        #endregion

        #region Geometry
        /// <summary>
        /// Corners of a rectangle on the x/z plane, centred on center: width runs along direction and
        /// height across it. A zero direction is read as +x.
        /// </summary>
        public static Vector2[] MakePolygonWithRotatedRectInfo(Vector3 center, float width, float height, Vector3 direction)
        {
            Vector2 c = center.ToVector2();
            Vector2 forward = direction.ToVector2().normalized;
            if (forward == Vector2.zero)
                forward = new Vector2(1f, 0f);
            Vector2 side = new Vector2(-forward.y, forward.x);

            Vector2 halfForward = forward * (width * 0.5f);
            Vector2 halfSide = side * (height * 0.5f);
            return new Vector2[]
            {
                c + halfForward + halfSide,
                c + halfForward - halfSide,
                c - halfForward - halfSide,
                c - halfForward + halfSide,
            };
        }

        /// <summary>
        /// Even-odd test: a ray from the point towards +x crosses the edges an odd number of times
        /// when the point is inside.
        /// </summary>
        public static bool IsPointInPolygon(Vector2[] polygon, Vector2 point)
        {
            bool inside = false;
            for (int i = 0, j = polygon.Length - 1; i < polygon.Length; j = i++)
            {
                Vector2 a = polygon[i];
                Vector2 b = polygon[j];
                if ((a.y > point.y) != (b.y > point.y)
                    && point.x < (b.x - a.x) * (point.y - a.y) / (b.y - a.y) + a.x)
                {
                    inside = !inside;
                }
            }
            return inside;
        }

        /// <summary>
        /// Points of a parabolic arc from start to destination that rises maxHeight above the
        /// straight line at its middle. The start itself is not included; the last point is the
        /// destination.
        /// </summary>
        public static Vector3[] GetWaypoints(Vector3 start, Vector3 destination, float maxHeight)
        {
            var waypoints = new Vector3[WAYPOINT_COUNT];
            for (int i = 0; i < WAYPOINT_COUNT; i++)
            {
                float t = (i + 1) / (float)WAYPOINT_COUNT;
                Vector3 point = Vector3.LerpUnclamped(start, destination, t);
                point.y += maxHeight * 4f * t * (1f - t);
                waypoints[i] = point;
            }
            return waypoints;
        }

        public static Vector3[] GetWaypoints(NUnitObject from, NUnitObject to, float maxHeight)
        {
            return GetWaypoints(from.Position, to.Position, maxHeight);
        }

        /// <summary>
        /// Ground point under a screen position, or null when the ray from the camera hits nothing
        /// on layerMask.
        /// </summary>
        public static Vector3? GetHitPosition(Camera camera, int layerMask, Vector3 screenPosition)
        {
            if (camera == null)
                return null;

            Ray ray = camera.ScreenPointToRay(screenPosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask))
                return hit.point;
            return null;
        }
        #endregion

        #region Misc
        public static bool NearlyEqual(this float a, float b)
        {
            return Math.Abs(a - b) < NEARLY_EQUAL_EPSILON;
        }

        /// <summary>
        /// Every member of a flag enum or-ed together.
        /// </summary>
        public static TEnum GetAllEnumFlag<TEnum>() where TEnum : struct, Enum
        {
            long all = 0;
            foreach (object value in Enum.GetValues(typeof(TEnum)))
                all |= Convert.ToInt64(value);
            return (TEnum)Enum.ToObject(typeof(TEnum), all);
        }

        public static void DestroyChildAll(this GameObject parent)
        {
            parent.transform.DestroyChildren();
        }

        /// <summary>
        /// The child named name; with recursive, also the children's children, depth first. Null
        /// when there is none.
        /// </summary>
        public static Transform FindChild(this Transform parent, string name, bool recursive)
        {
            for (int i = 0; i < parent.childCount; i++)
            {
                Transform child = parent.GetChild(i);
                if (child.name == name)
                    return child;
                if (recursive)
                {
                    Transform found = child.FindChild(name, true);
                    if (found != null)
                        return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Trails are cleared before they are turned on, so a pooled effect does not draw a streak
        /// from where it was last used.
        /// </summary>
        public static void EnableTrailRenderersInChildren(GameObject gameObject)
        {
            EnableTrailRenderersInChildren(gameObject.transform);
        }

        public static void EnableTrailRenderersInChildren(Transform tf)
        {
            foreach (TrailRenderer trail in tf.GetComponentsInChildren<TrailRenderer>(true))
            {
                trail.Clear();
                trail.enabled = true;
            }
        }

        public static void DisableTrailRenderersInChildren(Transform tf)
        {
            foreach (TrailRenderer trail in tf.GetComponentsInChildren<TrailRenderer>(true))
                trail.enabled = false;
        }
        #endregion
    }
}
