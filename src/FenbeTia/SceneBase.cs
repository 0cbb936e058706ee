/*
 * Static entry points start and stop coroutines on the single SceneBase instance, so code without
 * a MonoBehaviour of its own can run coroutines. NPlayMessageProcessor uses this for deferred
 * skill execution. With no instance, starting returns null and stopping does nothing.
 */
using UnityEngine;
using System.Collections;
using ObvaTro;

namespace FenbeTia
{
    public class SceneBase : StaticMonoBehaviour<SceneBase> 
    {
        public static Coroutine ReqStartCoroutine(IEnumerator argCoroutine)
        {
            if (instance == null)
                return null;

            return instance.StartCoroutine(argCoroutine);
        }
        
        /// <summary>
        /// Unity stops an IEnumerator coroutine only when given the same enumerator object that was
        /// started.
        /// </summary>
        public static void ReqStopCoroutine(IEnumerator argCoroutine)
        {
            if (instance == null)
                return;

            instance.StopCoroutine(argCoroutine);
        }
        public static void ReqStopCoroutine(Coroutine argCoroutine)
        {
            if (instance == null)
                return;

            instance.StopCoroutine(argCoroutine);
        }
    }
}
