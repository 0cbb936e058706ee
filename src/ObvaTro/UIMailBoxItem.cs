/*
 * Displays one mail. Initialize copies the title, body, send time and expiry from an IMailData
 * into optional UI elements. Each Update then counts the remaining seconds down until the item
 * hides itself. DateTime.MaxValue marks a mail that never expires, and m_iRemainSec serves as both
 * the countdown and its on/off switch. The receive button asks FirebaseCloudMailBox to claim the
 * mail by its ID.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace ObvaTro
{
	public class UIMailBoxItem : MonoBehaviour
	{
		[SerializeField]	private Text	m_txtTitle		= null;
		[SerializeField]	protected Text	m_txtBody		= null;
		[SerializeField]	private Button	m_btnRecv		= null;
		[SerializeField]	private Text 	m_txtSendTime	= null;
		[SerializeField]	private Text 	m_txtExpireTime	= null;
		[SerializeField]	private Slider	m_sliderExpireTime	= null;
		[SerializeField]	private GameObject	m_objExpireTime	= null;

		protected int m_iMailID = 0;

		private DateTime m_dateExpire = DateTime.MaxValue;
		/// <summary>
		/// Stays positive while a countdown runs; SetExpireTime sets it to 0 for mail that never
		/// expires, so Update stops.
		/// </summary>
		private int m_iRemainSec = int.MaxValue;

		public bool isExistExpireTime
		{
			get { return m_objExpireTime != null ? m_objExpireTime.activeSelf : false; }
		}

		public virtual void Initialize(IMailData newMail)
		{
			// State is reset first, so a reused item or a null mail does not keep the previous ID
			// or expiry.
			m_iMailID = 0; m_dateExpire = DateTime.MaxValue; m_iRemainSec = int.MaxValue;

			string szTitle = string.Empty;
			string szBody = string.Empty;
			DateTime sendTime = DateTime.MinValue;
			int iExpireHours = 0;
			IEnumerable<IAttachment> attachments = null;

			if ( newMail != null )
			{
				m_iMailID			= newMail.ID;
				m_dateExpire		= newMail.expireTime;

				szTitle				= newMail.title;
				szBody				= newMail.body;
				sendTime			= newMail.sendTime;
				iExpireHours		= newMail.expireHours;
				attachments			= newMail.attachments;
			}

			if( m_txtTitle != null )
				m_txtTitle.text = szTitle;

			if( m_txtBody != null )
				m_txtBody.text = szBody;
			
			SetSendTime(sendTime);
			SetExpireTime(iExpireHours);
			SetAttachment(attachments);
		}

		protected virtual void SetSendTime(DateTime newTime)
		{
			if( m_txtSendTime != null )
				m_txtSendTime.text = newTime.ToString();
		}

		protected virtual void SetExpireTime(int iExpireHours)
		{
			// Any expiry earlier than MaxValue starts the countdown and shows the expiry group.
			if (m_dateExpire < DateTime.MaxValue)
			{
				UpdateRemainSec();

				m_objExpireTime.SafeSetActive(true);

				if( m_sliderExpireTime != null )
				{
					m_sliderExpireTime.minValue = 0.0f;
					// The range is the full lifetime in seconds: 24 hours gives 86400, and the bar
					// falls as the remaining seconds fall.
					m_sliderExpireTime.maxValue = iExpireHours * 3600;
				}
			}
			else
			{
				m_iRemainSec = 0;
				m_objExpireTime.SafeSetActive(false);
			}
		}

		protected virtual void SetAttachment(IEnumerable<IAttachment> attachments)
		{
		}

		private void UpdateRemainSec()
		{
			// The value is rounded up, so 0.2 s left shows 1. A mail already past its expiry gives
			// 0 or less and hides at once.
			int remainSec = Mathf.CeilToInt((float)(m_dateExpire.Subtract(TimeManager.LocalNow).TotalSeconds));
			// The text and slider change only when the whole-second value changes, not on every
			// frame.
			if( m_iRemainSec != remainSec )
			{
				m_iRemainSec = remainSec;
				if (m_txtExpireTime != null)
				{
					m_txtExpireTime.text = m_iRemainSec.RemainSecondsToString();
				}

				if (m_sliderExpireTime != null)
				{
					m_sliderExpireTime.value = m_iRemainSec;
				}
			}

			if( m_iRemainSec <= 0 )
			{
				// An inactive object gets no Update calls, so a hidden item stays hidden until it
				// is activated again.
				this.gameObject.SetActive(false);
			}
		}

		protected virtual void OnClickRecv()
		{
			FirebaseCloudMailBox.RequestRecvMail(m_iMailID);
		}

		protected virtual void Start()
		{
			if (m_btnRecv != null)
			{
				m_btnRecv.onClick.AddListener(OnClickRecv);
			}
		}

		protected virtual void Update()
		{
			if (m_iRemainSec > 0)
			{
				UpdateRemainSec();
			}
		}
	}
}
