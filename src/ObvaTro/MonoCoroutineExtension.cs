/*
 * Lets a behaviour keep a MonoCoroutine in a field that starts out null. Each Safe* call takes
 * that field by ref, adds a MonoCoroutine component to the game object the first time it is
 * needed, writes it back to the field, and then starts or stops through that one component. The
 * MonoBehaviour and GameObject overloads do the same work from either starting point.
 */
using UnityEngine;

namespace ObvaTro
{
    static public class MonoCoroutineExtension
    {
        static public bool IsRunning(this MonoCoroutine monoCo)
        {
            // A field that SafeMonoCoroutine never filled counts as not running instead of
            // throwing.
            if (monoCo == null)
                return false;

            return monoCo.isRunning;
        }

        static public MonoCoroutine SafeMonoCoroutine(this MonoBehaviour behaviour, ref MonoCoroutine monoCo)
        {
            if (monoCo == null)
                monoCo = behaviour.gameObject.AddComponent<MonoCoroutine>();

            return monoCo;
        }

        static public Coroutine SafeStartCo(this MonoBehaviour behaviour, ref MonoCoroutine monoCo, System.Collections.IEnumerator coroutine, EventEx.On onFinished = null)
        {
            return behaviour.SafeMonoCoroutine(ref monoCo).StartCo(coroutine, onFinished);
        }

        static public void SafeStopCo(this MonoBehaviour behaviour, ref MonoCoroutine monoCo, bool bFinished = false)
        {
            // Stopping also adds the component when the field is null, so the call is never
            // skipped; bFinished is passed straight to StopCo.
            behaviour.SafeMonoCoroutine(ref monoCo).StopCo(bFinished);
        }


        static public MonoCoroutine SafeMonoCoroutine(this GameObject gameObject, ref MonoCoroutine monoCo)
        {
            if (monoCo == null)
                monoCo = gameObject.AddComponent<MonoCoroutine>();

            return monoCo;
        }

        static public Coroutine SafeStartCo(this GameObject gameObject, ref MonoCoroutine monoCo, System.Collections.IEnumerator coroutine, EventEx.On onFinished = null)
        {
            return gameObject.SafeMonoCoroutine(ref monoCo).StartCo(coroutine, onFinished);
        }

        static public void SafeStopCo(this GameObject gameObject, ref MonoCoroutine monoCo, bool bFinished = false)
        {
            gameObject.SafeMonoCoroutine(ref monoCo).StopCo(bFinished);
        }
    }
}
