/*
 * Rect construction helpers: a Rect from two corners given in any order, the world-space bounds of
 * a RectTransform, the union of two Rects, a Rect grown on every side, and a square centred on a
 * point. Only x and y are used; the z of any Vector3 is ignored.
 */
using UnityEngine;

namespace ObvaTro
{
    public static class RectExtensions
    {
        // 두개의 Vector3로 사각형 구하기
        public static Rect GetRect(Vector3 argBottomLeft, Vector3 argTopRight)
        {
            float fX = 0.0f;
            float fWidth = 0.0f;
            // Each axis is ordered so the size is never negative; fWidth and fHeight hold the far
            // coordinate until the final subtraction, so corners (5,1) and (2,4) give x 2, y 1,
            // width 3 and height 3.
            if (argBottomLeft.x < argTopRight.x)
            {
                fX = argBottomLeft.x;
                fWidth = argTopRight.x;
            }
            else
            {
                fX = argTopRight.x;
                fWidth = argBottomLeft.x;
            }

            float fY = 0.0f;
            float fHeight = 0.0f;
            if (argBottomLeft.y < argTopRight.y)
            {
                fY = argBottomLeft.y;
                fHeight = argTopRight.y;
            }
            else
            {
                fY = argTopRight.y;
                fHeight = argBottomLeft.y;
            }

            return new Rect(fX, fY, (fWidth - fX), (fHeight - fY));
        }

        /// <summary>
        /// 최소, 최대 좌표를 가져온다.
        /// </summary>
        public static Rect GetWorldRect(this RectTransform source)
        {
            if (source == null)
            {
                return Rect.zero;
            }

            Vector3[] vertex = new Vector3[4];
            // GetWorldCorners fills the corners clockwise from bottom-left, so index 0 is
            // bottom-left and index 2 is top-right; for a rotated transform the Rect spans only
            // these two corners.
            source.GetWorldCorners(vertex);

            return new Rect(vertex[0].x, vertex[0].y, vertex[2].x - vertex[0].x, vertex[2].y - vertex[0].y);
        }

        /// <summary>
        /// 두개의 사각형을 합친다.
        /// </summary>
        public static Rect Extends(this Rect source, Rect argOther)
        {
            // Takes the outer edges of both Rects, giving the smallest Rect that covers both.
            float fMinX = Mathf.Min(source.xMin, argOther.xMin);
            float fMinY = Mathf.Min(source.yMin, argOther.yMin);
            float fMaxX = Mathf.Max(source.xMax, argOther.xMax);
            float fMaxY = Mathf.Max(source.yMax, argOther.yMax);
            return new Rect(fMinX, fMinY, fMaxX - fMinX, fMaxY - fMinY);
        }

        /// <summary>
        /// 사각형을 확장시킨다.
        /// </summary>
        public static Rect Extends(this Rect source, Vector2 argSize)
        {
            // argSize is added on both sides, so growing a 10 by 4 Rect by (1,1) moves min by -1
            // on each axis and yields 12 by 6.
            return new Rect(source.min - argSize, source.size + argSize * 2.0f);
        }

        /// <summary>
        /// 사각형을 가로, 세로 같은 크기로 확장시킨다.
        /// </summary>
        public static Rect Extends(this Rect source, float argSize)
        {
            return source.Extends(new Vector2(argSize, argSize));
        }

        /// <summary>
        /// 원점에 가운데를 기준으로 사각형을 만든다.
        /// </summary>
        public static Rect GetRect(this Vector3 argCenter, float argSize)
        {
            float fX = argCenter.x - (argSize * 0.5f);
            float fY = argCenter.y - (argSize * 0.5f);

            return new Rect(fX, fY, argSize, argSize);
        }
    }
}
