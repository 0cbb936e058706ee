/*
 * Null-tolerant activation helpers for GameObjects and UI Text collections. They set one object or
 * all objects active, activate exactly one object of a list, put the same text on many labels, and
 * toggle a panel while pausing or resuming the game through TimeManager.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

namespace ObvaTro
{
    public static class GameObjectExtensions
    {
        public static void SafeSetActive(this GameObject gameObject, bool bActive)
        {
            // Unity's overloaded null check also treats destroyed objects as null, so those are
            // skipped too.
            if (gameObject == null)
            {
                return;
            }
            gameObject.SetActive(bActive);
        }

        public static void SetActiveAll(this IEnumerable<GameObject> gameObjects, bool bActive)
        {
            if (gameObjects == null)
            {
                return;
            }
            IEnumerator<GameObject> itrList = gameObjects.GetEnumerator();
            while (itrList.MoveNext())
            {
                SafeSetActive(itrList.Current, bActive);
            }
        }

        /// <summary>
        /// Unboxes the value to int; the boxed value must be an int or an int-based enum, or the
        /// cast throws.
        /// </summary>
        public static void SetActiveIndex(this IList<GameObject> gameObjects, ValueType eIndex)
        {
            SetActiveIndex(gameObjects, (int)eIndex);
        }

        public static void SetActiveIndex(this IList<GameObject> gameObjects, int iIndex)
        {
            if (gameObjects == null)
            {
                return;
            }

            // Every element other than iIndex is deactivated, so an index outside the list turns
            // all of them off.
            for (int i = 0; i < gameObjects.Count; ++i)
            {
                GameObjectExtensions.SafeSetActive(gameObjects[i], i == iIndex);
            }
        }

        public static void SetTextAll(this IEnumerable<Text> texts, string newText)
        {
            if (texts == null)
            {
                return;
            }
            IEnumerator<Text> itrList = texts.GetEnumerator();
            while (itrList.MoveNext())
            {
                if (itrList.Current == null)
                {
                    continue;
                }
                itrList.Current.text = newText;
            }
        }

        public static void SetActiveWithPause(this GameObject gameObject, bool bActive)
        {
            // Returning when the state is unchanged keeps the pause and resume calls paired with
            // real transitions.
            if (gameObject == null
            || gameObject.activeSelf == bActive)
            {
                return;
            }

            gameObject.SetActive(bActive);

            if (bActive)
            {
                TimeManager.PauseGame(false);
            }
            else
            {
                TimeManager.ResumeGame();
            }
        }
    }
}
