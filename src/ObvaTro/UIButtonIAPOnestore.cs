using UnityEngine;
using UnityEngine.UI;

namespace ObvaTro
{
	[RequireComponent(typeof(Button))]
	public class UIButtonIapOnestore : UIButtonIAP
	{

		protected override void Start()
		{
			base.Start();
#if ONE_STORE_IAP
			gameObject.SetActive(true);
#endif
		}
	}
}
