/*
 * Places pooled effects in the scene and schedules their return to the pool. ShowEffect spawns at
 * once through NPoolManager.SpawnEffect, while ShowEffectAsync and AttachEffect start coroutines
 * on SceneBase that wait for NPoolManager.ProcessSpawnEffect to hand back the transform through a
 * callback. Every path ends the same way: a CallBackTimer on the effect object, reused if one is
 * already there and added otherwise, is started with the duration and a callback that passes the
 * transform to NPoolManager.DespawnEffect.
 */
using DG.Tweening;
using UnityEngine;

namespace FenbeTia
{
	public static class EffectManager
	{
		public static void ShowEffect(string path, Vector3 position, float duration)
		{
			var effect = NPoolManager.SpawnEffect(path);
			effect.position = position;

			var callBackTimer = effect.gameObject.GetComponent<CallBackTimer>() ?? effect.gameObject.AddComponent<CallBackTimer>();

			callBackTimer.StartTimer(duration, (effectTf) => { NPoolManager.DespawnEffect(effectTf); });
		}




		public static void ShowEffectAsync(string path, Vector3 position, float duration = 0.5f, float delaySeconds = 0)
		{
			SceneBase.ReqStartCoroutine(ProcessShowEffect(path, position, duration, delaySeconds));
		}

		static System.Collections.IEnumerator ProcessShowEffect(string path, Vector3 position, float duration, float delaySeconds)
		{
			// Polled once per fixed update only after the spawn has finished, and the effect is
			// placed and timed only once it reports inactive.
			var ticker = new ActiveTicker(delaySeconds);

            Transform tf = null;
			yield return SceneBase.ReqStartCoroutine(NPoolManager.ProcessSpawnEffect(path, (rhs) => { tf = rhs; }, true));

			while(ticker.Active)
            {
				yield return CoroutineUtility.WaitForFixedUpdate;
			}

			// tf stays null if the spawn callback never supplied a transform, and the coroutine
			// then ends without placing or timing anything.
			if(tf == null)
            {
				yield break;
            }

			tf.position = position;

			var callBackTimer = tf.gameObject.GetComponent<CallBackTimer>() ?? tf.gameObject.AddComponent<CallBackTimer>();
			callBackTimer.StartTimer(duration, (effectTf) => { NPoolManager.DespawnEffect(effectTf); });
		}

		public static void AttachEffect(string path, Transform parentTf, Vector3 localPosition = default, float duration = 3.0f)
		{
			SceneBase.ReqStartCoroutine(ProcessAttachEffect(path, parentTf, localPosition, duration));
		}

		static System.Collections.IEnumerator ProcessAttachEffect(string path, Transform parentTf, Vector3 offsetPosition, float duration)
        {
			Transform tf = null;
			yield return SceneBase.ReqStartCoroutine(NPoolManager.ProcessSpawnEffect(path, (rhs) => { tf = rhs; }, true));

            if(tf == null)
            {
				yield break;
            }

			// Parenting comes first so that the scale and offset set next are taken relative to
			// parentTf.
			tf.SetParent(parentTf);
			tf.localScale = Vector3.one;
			tf.localPosition = offsetPosition;

			var callBackTimer = tf.gameObject.GetComponent<CallBackTimer>() ?? tf.gameObject.AddComponent<CallBackTimer>();

			callBackTimer.StartTimer(duration, (effectTf) => { NPoolManager.DespawnEffect(effectTf); });
		}
	}
}
