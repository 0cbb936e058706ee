/*
 * Routes purchase requests through a static event: RequestPurchaseProduct raises it, and the
 * instance subscribed in Start forwards the product ID to ProcessPurchaseProduct. The handler is
 * removed in OnDestroy, so a request made before Start or after destruction reaches no handler.
 */
using UnityEngine;

namespace ObvaTro
{
	public class IAPManager : IAPManager<IAPManager>
	{
		protected static EventEx.Type<string> onRequestPurchaseProduct = new EventEx.Type<string>();

		public static bool isInitialized
		{
			// Always false, so the base isReadyToPurchse setter never calls ProcessPurchaseQueue.
			get { return false; }
		}

		public override void ProcessPurchaseQueue()
		{
		}

		public static void RequestPurchaseProduct(string szProductID)
		{
			onRequestPurchaseProduct.Call(szProductID);
		}

		protected virtual void OnRequestPurchaseProduct(string szProductID)
		{
			ProcessPurchaseProduct(szProductID);
		}

		protected virtual void ProcessPurchaseProduct(string szProductID)
		{
		}

		protected override void OnDestroy()
		{
			onRequestPurchaseProduct.Delete(OnRequestPurchaseProduct);

			base.OnDestroy();
		}

		protected override void Start()
		{
			onRequestPurchaseProduct.Add(OnRequestPurchaseProduct);

			base.Start();
		}
	}
}
