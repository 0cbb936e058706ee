/*
 * On every enable, shows the no-products indicator and hides the other two, without reading any
 * failure reason.
 */
using UnityEngine;

namespace ObvaTro
{
	public class UIIapInitFailedReason : MonoBehaviour
	{
		[SerializeField]
		private GameObject m_objPurchasingUnavailable	= null;

		[SerializeField]
		private GameObject m_objNoProductsAvailable		= null;

		[SerializeField]
		private GameObject m_objAppNotKnown				= null;

		private void SetStatus()
		{
			m_objNoProductsAvailable.SafeSetActive(true);
			m_objPurchasingUnavailable.SafeSetActive(false);
			m_objAppNotKnown.SafeSetActive(false);
		}

		void OnEnable()
		{
			SetStatus();
		}
	}
}
