/*
 * Null-tolerant IList helpers: safe indexing, lazy reverse enumeration, random index or element
 * picks with Unity's Random.Range, removal of an indexed or random element, and swapping. Null or
 * empty lists yield -1 or default rather than throwing, except for the index checks in Swap.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace ObvaTro
{
    public static class ListExtensions
    {
        public static T SafeGetAt<T>(this IList<T> source, int iIndex, T defaultValue = default(T))
        {
            if (source == null)
            {
                return defaultValue;
            }
            // Negative or too-large indices give defaultValue instead of an exception.
            if (iIndex < 0
            || iIndex >= source.Count)
            {
                return defaultValue;
            }

            return source[iIndex];
        }

        public static T SafeGetAt<T>(this IList[] array, ValueType eIndex, T defaultValue = default(T))
        {
            // Arrays implement IList<T>, so the array can be passed as IList<IList>; an
            // out-of-range index yields null, which fails the is T test and returns defaultValue,
            // as does an element of another type.
            object element = SafeGetAt((IList<IList>)array, (int)eIndex);
            return element is T ? (T)element : defaultValue;
        }

        public static IEnumerator<T> GetReverseEnumerator<T>(this IList<T> source)
        {
            return ReverseIterator(source).GetEnumerator();
        }
        
        /// <summary>
        /// An iterator block, so nothing runs until the first MoveNext; a null list gives an empty
        /// sequence, and Count is read at that point.
        /// </summary>
        private static IEnumerable<T> ReverseIterator<T>(this IList<T> source)
        {
            if (source == null)
                yield break;

            // use it iteratively.
            for (int i = source.Count - 1; i >= 0; --i)
            {
                yield return source[i];
            }
        }

        // IList & RandomGetter
        public static int PickRandomIndex<T>(this IList<T> source)
        {
            if (source == null)
            {
                return -1;
            }

            if (source.Count > 0)
            {
                // The upper bound is exclusive, giving 0 to Count - 1.
                return UnityEngine.Random.Range(0, source.Count);
            }

            return -1;
        }

        public static T PickRandomElement<T>(this IList<T> source)
        {
            if (source == null)
            {
                return default(T);
            }

            if (source.Count > 0)
            {
                return source[UnityEngine.Random.Range(0, source.Count)];
            }

            return default(T);
        }

        // pop
        public static T PopAt<T>(this IList<T> source, int iIndex = -1)
        {
            if(source == null)
            {
                return default(T);
            }

            int count = source.Count;
            if(count < 1)
            {
                return default(T);
            }

            // Any negative index, including the default -1, pops a random element; a non-negative
            // index goes to the list's indexer as given.
            if(iIndex < 0)
            {
                iIndex = UnityEngine.Random.Range(0, count);
            }

            T element = source[iIndex];
            source.RemoveAt(iIndex);
            return element;
        }

        // swap
        public static void Swap<T> ( this IList<T> source, int indexA, int indexB )
        {
            if ( source == null )
            {
                return;
            }

            // Out-of-range indices throw, unlike the other helpers here, while a null list is
            // ignored.
            if ( indexA < 0 || indexA >= source.Count )
            {
                throw new IndexOutOfRangeException ( "indexA" );
            }

            if ( indexB < 0 || indexB >= source.Count )
            {
                throw new IndexOutOfRangeException ( "indexB" );
            }

            if(indexA == indexB)
            {
                return;
            }


            T t = source[indexA];
            source[indexA] = source[indexB];
            source[indexB] = t;
        }

    }
}
