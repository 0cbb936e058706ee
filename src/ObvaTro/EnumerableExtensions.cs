using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ObvaTro
{
    public static class EnumerableExtensions
    {
        #region Public Methods
        public static IEnumerator<T> Cast<T>(this System.Collections.IEnumerator iterator)
        {
            while (iterator.MoveNext())
            {
                // This is lazy, so a wrong element type throws InvalidCastException only when that
                // element is reached.
                yield return (T) iterator.Current;
            }
        }

        public static bool SafeContains<T>(this IEnumerable<T> source, T argValue)
        {
            if (source == null)
                return false;

            return source.Contains(argValue);
        }

        public static bool ContainsEquals<T>(this IEnumerable<T> list1, IEnumerable<T> list2)
        {
            // Compares distinct contents plus total count, not how often each item occurs.
            // Example: {a, a, b} and {a, b, b} are equal. Null lists throw, and each list is
            // enumerated several times.
            return
                list1.Count() == list2.Count()
                && !list1.Except(list2).Any()
                && !list2.Except(list1).Any();
        }

        /// <summary>
        /// This function is a part of the Fisher-Yates shuffle. Check out the GeeksForGeeks tutorial on how to do it.
        /// Alternatively you can download this NuGet package https://www.nuget.org/packages/Shuffle/ which contains additional Shuffle methods.
        /// </summary>
        public static IEnumerable<T> Shuffle<T>(this IEnumerable<T> source)
        {
            return Shuffle(source, new System.Random());
        }


        /// <summary>
        /// This function is a part of the Fisher-Yates shuffle. Check out the GeeksForGeeks tutorial on how to do it.
        /// Alternatively you can download this NuGet package https://www.nuget.org/packages/Shuffle/ which contains additional Shuffle methods.
        /// </summary>
        public static IEnumerable<T> Shuffle<T>(this IEnumerable<T> source, int Seed)
        {
            return Shuffle(source, new System.Random(Seed));
        }

        /// <summary>
        /// This function is a part of the Fisher-Yates shuffle. Check out the GeeksForGeeks tutorial on how to do it.
        /// Alternatively you can download this NuGet package https://www.nuget.org/packages/Shuffle/ which contains additional Shuffle methods.
        /// </summary>
        public static IEnumerable<T> Shuffle<T>(this IEnumerable<T> source, System.Random rng)
        {
            // The arguments are checked here, outside the iterator, so null arguments throw at the
            // call rather than at first enumeration.
            if (source == null)
            {
                throw new System.ArgumentNullException("source");
            }

            if (rng == null)
            {
                throw new System.ArgumentNullException("rng");
            }

            return ShuffleIterator(source, rng);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// This function is a part of the Fisher-Yates shuffle. Check out the GeeksForGeeks tutorial on how to do it.
        /// Alternatively you can download this NuGet package https://www.nuget.org/packages/Shuffle/ which contains additional Shuffle methods.
        /// </summary>
        private static IEnumerable<T> ShuffleIterator<T>(this IEnumerable<T> source, System.Random rng)
        {
            // The source is copied on the first MoveNext. Each enumeration of the result copies
            // and shuffles again, giving a new order.
            List<T> buffer = source.ToList();
            for (int i = 0; i < buffer.Count; i++)
            {
                // Picks only from the tail i..Count-1, which holds the items not yet returned.
                int j = rng.Next(i, buffer.Count);
                yield return buffer[j];

                // Moves the item at i into the chosen slot so the tail still holds only unreturned
                // items. Example: [a, b, c] with j = 2 yields c and leaves [a, b, a], and i = 1
                // then picks from b and a.
                buffer[j] = buffer[i];
            }
        }
        #endregion
        
        #region coroutine helpers

        /// <summary>
        /// Moves all the enumerators forward and returns whether any of them moved/
        /// It is a convenience function for coroutines who are waiting for multiple enumerators
        /// to finish.
        /// </summary>
        /// <param name="enumerators">Enumerators to move forward</param>
        /// <returns>Determines if any of the enumerators moved forward. Returns true if any of them were,
        /// and false if all of them finished.</returns>
        public static bool MoveNext(this IEnumerable<IEnumerator> enumerators)
        {
            if (enumerators == null)
            {
                throw new System.ArgumentNullException("enumerators");
            }

            bool output = false;
            foreach (System.Collections.IEnumerator enumerator in enumerators)
            {
                // |= rather than || so every enumerator advances on each call.
                output |= enumerator.MoveNext();
            }

            return output;
        }

        /// <summary>
        /// A coroutine which waits until all the provided coroutines to be performed.
        /// </summary>
        /// <param name="enumerators">The coroutines to perform.</param>
        /// <returns>A wait coroutine.</returns>
        public static System.Collections.IEnumerator CoWaitEnumerators(this IEnumerable<IEnumerator> enumerators)
        {
            if (enumerators == null)
            {
                throw new System.ArgumentNullException("enumerators");
            }

            bool bWaiting = true;
            while(bWaiting)
            {
                // 초기화
                bWaiting = false;
                // GetEnumerator runs again on each pass, so the sequence must hand back the same
                // IEnumerator objects every time. A query that creates new ones restarts them on
                // every pass.
                IEnumerator<System.Collections.IEnumerator> itorEnumerators = enumerators.GetEnumerator();
                while(itorEnumerators.MoveNext())
                {
                    bWaiting |= itorEnumerators.Current.MoveNext();
                }
                
                if(bWaiting)
                {
                    // In a Unity coroutine this waits one frame per pass. Values yielded by the
                    // inner enumerators are ignored, and an empty set finishes at once.
                    yield return null;
                }
            }
        }
        #endregion
    }
}
