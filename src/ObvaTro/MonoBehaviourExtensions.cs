/*
 * Child cleanup and activation helpers for MonoBehaviours. They mirror the GameObject versions but
 * go through ComponentExtensions.SafeSetActive, so each behaviour's GameObject is toggled.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ObvaTro
{
    public static class MonoBehaviourExtensions
    {
        public static void SafeDestroyChildren(this MonoBehaviour source)
        {
            if (source == null)
            {
                return;
            }

            // Destroy is deferred until the end of the frame, so DetachChildren afterwards empties
            // the hierarchy at once and childCount reads 0 for the rest of the frame.
            for (int i = source.transform.childCount - 1; i >= 0; --i)
            {
                UnityEngine.Object.Destroy(source.transform.GetChild(i).gameObject);
            }
            source.transform.DetachChildren();
        }

        public static void SetActiveAll(this IEnumerable<MonoBehaviour> monoBehaviour, bool bActive)
        {
            if (monoBehaviour == null)
            {
                return;
            }
            IEnumerator<MonoBehaviour> itrList = monoBehaviour.GetEnumerator();
            while (itrList.MoveNext())
            {
                ComponentExtensions.SafeSetActive(itrList.Current, bActive);
            }
        }

        public static void SetActiveIndex(this IList<MonoBehaviour> monoBehaviour, int iIndex)
        {
            if (monoBehaviour == null)
            {
                return;
            }

            // All but iIndex are deactivated; an out-of-range index deactivates every GameObject.
            for (int i = 0; i < monoBehaviour.Count; ++i)
            {
                ComponentExtensions.SafeSetActive(monoBehaviour[i], i == iIndex);
            }
        }
    }
}
