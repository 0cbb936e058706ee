/*
 * Exposes a static purchase entry point that takes a product ID. Its body is empty, so calls have
 * no effect.
 */
using UnityEngine;
using static ObvaTro.EventEx;

namespace ObvaTro
{
	public class OneStoreIAPManager
	{
		public static void RequestPurchaseProduct(string id)
		{
		}
	}
}
