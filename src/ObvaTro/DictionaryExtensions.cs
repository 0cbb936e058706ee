/*
 * Dictionary lookups that return a fallback instead of throwing, plus random selection of a key or
 * value using Unity's random generator. Random picks walk the dictionary's enumerator, so the
 * chance is uniform over entries, while which entry sits at a given position follows the
 * dictionary's own enumeration order.
 */
using System;
using System.Collections.Generic;

namespace ObvaTro
{
    public static class DictionaryExtensions
    {
        /// <summary>
        /// Key값으로 Value값을 일치하는 녀석찾는다.
        /// 없으면 default를 반환한다.
        /// </summary>
        public static TValue SafeGetAt<TKey, TValue>(this IDictionary<TKey, TValue> source, TKey argKey, TValue defaultValue = default(TValue))
        {
            // A null dictionary and a missing key both yield defaultValue.
            if (source == null)
            {
                return defaultValue;
            }

            TValue itemValue = defaultValue;
            if (source.TryGetValue(argKey, out itemValue))
            {
                return itemValue;
            }

            return defaultValue;
        }

        /// <summary>
        /// Random Pick
        /// </summary>
        public static bool TryPickRandomKey<TKey, TValue>(this IDictionary<TKey, TValue> source, out TKey argKey)
        {
            if (source == null
            || source.Count <= 0)
            {
                argKey = default(TKey);
                return false;
            }

            // Unity's integer Random.Range excludes the upper bound, so the position runs from 0
            // to Count - 1.
            int iPickingPos = UnityEngine.Random.Range(0, source.Count);

            IEnumerator<KeyValuePair<TKey, TValue>> itr = source.GetEnumerator();
            // MoveNext runs position + 1 times to land on that entry: for position 2 the third
            // entry becomes Current, so the pick takes time linear in the dictionary's size.
            for (int iIndex = 0; iIndex <= iPickingPos; ++iIndex)
            {
                itr.MoveNext();
            }

            argKey = itr.Current.Key;
            return true;
        }

        public static bool TryPickRandomValue<TKey, TValue>(this IDictionary<TKey, TValue> source, out TValue argValue)
        {
            if (source == null
            || source.Count <= 0)
            {
                argValue = default(TValue);
                return false;
            }

            int iPickingPos = UnityEngine.Random.Range(0, source.Count);

            IEnumerator<KeyValuePair<TKey, TValue>> itr = source.GetEnumerator();
            for (int iIndex = 0; iIndex <= iPickingPos; ++iIndex)
            {
                itr.MoveNext();
            }

            argValue = itr.Current.Value;
            return true;
        }

    }

}
