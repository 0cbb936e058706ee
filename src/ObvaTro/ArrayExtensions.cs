/*
 * Bounds-checked and clamped accessors for arrays that report failure through a bool or a
 * caller-chosen default instead of throwing.
 */
using UnityEngine;
using System;

namespace ObvaTro
{
    #region ARRAY_EX
    public static class ArrayExtensions
    {
        // 배열 오버 체크 후 값을 할당한다.
        public static bool SafeSetAt<T>(this T[] array, int iIndex, T argValue)
        {
            if (array == null)
            {
                return false;
            }

            if (iIndex < 0 || iIndex >= array.Length)
            {
                return false;
            }

            array[iIndex] = argValue;
            return true;
        }

        /// <summary>
        /// A null array or an index outside 0 to Length-1 yields defaultValue, so a miss cannot be
        /// told apart from a stored element equal to that default.
        /// </summary>
        public static T SafeGetAt<T>(this T[] array, int iIndex, T defaultValue = default(T))
        {
            if (array == null)
            {
                return defaultValue;
            }

            if (iIndex < 0 || iIndex >= array.Length)
            {
                return defaultValue;
            }

            return array[iIndex];
        }

        // enum 형에 대해서 직접 타이핑이 가능토록 한다. 
        public static T SafeGetAt<T>(this T[] array, ValueType eIndex, T defaultValue = default(T))
        {
            // The (int) cast unboxes, so it works for a boxed int or an int-backed enum and throws
            // InvalidCastException for other value types.
            return SafeGetAt<T>(array, (int)eIndex, defaultValue);
        }

        // 클램핑 처리된 값을 반환한다.
        public static T ClampGetAt<T>(this T[] array, int iIndex)
        {
            // E.g. length 3 and index 7 clamps to 2; a null or empty array gives -1, which
            // SafeGetAt turns into default(T).
            return SafeGetAt(array, array.ClampIndex(iIndex));
        }

        // 배열 클램프로 오버 체크를 간편하게 처리한다.
        public static int ClampIndex<T>(this T[] array, int iIndex)
        {
            if (array == null || array.Length < 1)
            {
                return -1;
            }

            return Mathf.Clamp(iIndex, 0, array.Length - 1);
        }

        // 마지막 index 값인지 확인한다.
        public static bool IsLastIndex<T>(this T[] array, int iIndex)
        {
            // Null, or any index at or past the last, counts as last, e.g. length 3 with index 2
            // or 5; an empty array answers true for any index from -1 up.
            if (array == null || ((array.Length - 1) <= iIndex))
                return true;

            return false;
        }
    }
    #endregion
}
