using UnityEngine;
using UnityEngine.UI;

namespace ObvaTro
{
	[RequireComponent(typeof(Button))]
	public class UIButtonIAP : MonoBehaviour
	{
		public static EventEx.Type<string> onPurchaseFailed = new EventEx.Type<string>();

		[SerializeField]
		private IAP_TYPE m_eIapType = IAP_TYPE.UNITY;

		[SerializeField]
		private string m_szProductID = string.Empty;

		public bool isAvailable
		{
			get
			{
				return m_eIapType ==
#if ONE_STORE_IAP
					IAP_TYPE.ONE_STORE
#else
					IAP_TYPE.GLOBAL
#endif
					;
			}
		}

		private void OnClickPurchase()
		{
			IAPManager.RequestPurchaseProduct(m_szProductID);
		}

		public void ShowButton(bool bShow)
		{
			gameObject.SetActive(isAvailable && bShow);
		}

		void Initialize()
		{
			Button button = GetComponent<Button>();
			if( (bool)button )
			{
				button.onClick.AddListener(OnClickPurchase);
			}
		}

		private void Awake()
		{
			Initialize();
		}

		protected virtual void Start()
		{
			ShowButton(true);
		}
	}
}
