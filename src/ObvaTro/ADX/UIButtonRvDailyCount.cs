/*
 * Adds to the rewarded-video button a second, inspector-wired button whose click invokes a
 * serialized UnityEvent. The listener is hooked up in Start, after the base button setup.
 */
namespace ObvaTro.ADX
{
	using UnityEngine;
	using UnityEngine.UI;

	public class UIButtonRvDailyCount : UIButtonRV
	{
		private const string SYMBOL_CUR_VALUE = "CUR_VALUE";
		private const string SYMBOL_MAX_VALUE = "MAX_VALUE";
		
		[SerializeField]
		private GameObject		m_objInCount = null;
		[SerializeField]
		private GameObject		m_objNoCount = null;
		[SerializeField]
		private Text			m_txtRemainCount = null;
		[SerializeField]
		private Text			m_txtInitTime = null;
		[SerializeField]
		private Button			m_btnInCount = null;
		[SerializeField]
		private UnityEngine.Events.UnityEvent m_eventOnInCount;
		[SerializeField]
		private string			m_szRemainCountFormat = "CUR_VALUE/MAX_VALUE";
		
		private void OnClickInCount()
		{
			if (m_eventOnInCount != null)
				m_eventOnInCount.Invoke();
		}
		
		protected override void OnDestroy()
		{
			base.OnDestroy();
		}
		
		protected override void Start()
		{
			base.Start();
			
			if (m_btnInCount != null)
			{
				// Drops any listeners set in the inspector, so OnClickInCount is the only click
				// handler.
				m_btnInCount.onClick.RemoveAllListeners();
				m_btnInCount.onClick.AddListener(OnClickInCount);
			}
		}
	}
}
