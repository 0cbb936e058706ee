/*
 * Coroutine waits timed by Time.fixedTime, yielding one shared WaitForFixedUpdate per physics step
 * until the end time passes.
 */
using System.Collections;
using UnityEngine;

public static class CoroutineUtility
{
    public static WaitForFixedUpdate WaitForFixedUpdate = new WaitForFixedUpdate();

    public static IEnumerator WaitForSecondsOnFixedUpdate(float seconds)
    {
        float endTime = Time.fixedTime + seconds;
        while (Time.fixedTime < endTime)
        {
            yield return WaitForFixedUpdate;
        }
    }

    public static IEnumerator WaitForSecondsOnFixedUpdate(float seconds, System.Func<bool> cancelCondition)
    {
        float endTime = Time.fixedTime + seconds;
        while (Time.fixedTime < endTime)
        {
            yield return WaitForFixedUpdate;
            // Checked only after each step; returning false ends the wait early.
            if (!cancelCondition()) yield break;
        }
    }
}
