/*
 * Animation-event receiver that forwards chest completion to an inspector-assigned UnityEvent; the
 * box-opened and card-completed events do nothing.
 */
using UnityEngine;
using UnityEngine.Events;

namespace FenbeTia
{
	public class UIOpenChestDialogAniEvent : MonoBehaviour
	{
		[SerializeField] private UnityEvent onChestAnimationCompleted;

		public void OnChestAnimationBoxOpened()
		{

		}

		public void OnChestAnimationCompleted()
		{
			onChestAnimationCompleted.Invoke();
		}

		public void OnCardAnimationCompleted()
		{

		}
	}
}
