/*
 * Popup for redeeming a coupon. The code from the input field is sent to FirebaseCouponBox when
 * Enter is pressed or the button is clicked. A reward event closes the popup, and a failure event
 * shows the configured message for that error. Open pauses through the pause handler and Close
 * resumes it, so every Open needs a matching Close.
 */
using ObvaTro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static ObvaTro.EventEx;

namespace ObvaTro {
	public class UICouponBox : UIPopupGlobal<UICouponBox> {
		[SerializeField] private InputField m_inputCoupon = null;
		[SerializeField] private Button m_btnInput = null;
		[SerializeField] private Text m_txtMessage = null;

		[SerializeField] private string m_szDefaultMsg = string.Empty;
		[SerializeField] private string m_szErrorCloud = string.Empty;
		[SerializeField] private string m_szErrorNotExist = string.Empty;
		[SerializeField] private string m_szErrorExpired = string.Empty;
		[SerializeField] private string m_szErrorRewarded = string.Empty;

		private TimeManager.PauseHandler m_pauseHandler;

		/// <summary>
		/// Replaces the configured texts at runtime. If the default passed here is empty, Start
		/// still falls back to the label's text.
		/// </summary>
		public void Initialize(string newDefaultMsg, string newErrorCloud, string newErrorNotExist, string newErrorExpired, string newErrorRewarded)
		{
			m_szDefaultMsg		= newDefaultMsg;
			m_szErrorCloud		= newErrorCloud;
			m_szErrorNotExist	= newErrorNotExist;
			m_szErrorExpired	= newErrorExpired;
			m_szErrorRewarded	= newErrorRewarded;
		}

		public override void Open(On onClose = null)
		{
			base.Open(onClose);

			m_pauseHandler.Pause();

			// 다시 오픈 했을 때, 이전 메시지 표기되는 현상 때문에 클리어.
			if( m_txtMessage != null )
				m_txtMessage.text = m_szDefaultMsg;
		}

		public override void Close()
		{
			base.Close();

			m_pauseHandler.Resume();
		}

		private void OnInputCoupon(string newNo)
		{
			FirebaseCouponBox.RequestCouponReward(newNo);
		}

		private void OnClickInput()
		{
			string szCouponID = string.Empty;
			if (m_inputCoupon != null)
			{
				szCouponID = m_inputCoupon.text;
			}

			// A missing input field sends an empty code instead of skipping the request.
			OnInputCoupon(szCouponID);
		}

		private void OnCouponRewarded(FirebaseCouponData newCouponData)
		{
			Close();
		}

		private void OnCouponRewardFailed(string newID, FirebaseCouponBox.ERROR newError)
		{
			string szMsg = string.Empty;
			// Any error kind other than these four shows the default message; the coupon ID is not
			// used.
			switch( newError )
			{
			case FirebaseCouponBox.ERROR.NOT_INITIALIZED:
				szMsg = m_szErrorCloud;
				break;
			case FirebaseCouponBox.ERROR.NOT_EXIST:
				szMsg = m_szErrorNotExist;
				break;
			case FirebaseCouponBox.ERROR.EXPIRED:
				szMsg = m_szErrorExpired;
				break;
			case FirebaseCouponBox.ERROR.REWARDED:
				szMsg = m_szErrorRewarded;
				break;
			default:
				szMsg = m_szDefaultMsg;
				break;
			}

			if( m_txtMessage != null )
				m_txtMessage.text = szMsg;
		}

		protected override void OnDestroy ()
		{
			base.OnDestroy();

			// Removes the handlers that Start added, so a destroyed popup receives no coupon
			// events.
			FirebaseCouponBox.onFirebaseCouponRewarded.Delete(OnCouponRewarded);
			FirebaseCouponBox.onCouponFailed.Delete(OnCouponRewardFailed);
		}

		void Start()
		{
			InputFieldEx.AddListnerOnEnter(m_inputCoupon, OnInputCoupon, true);
			ButtonEx.AddListnerOnClick(m_btnInput, OnClickInput, true);

			FirebaseCouponBox.onFirebaseCouponRewarded.Add(OnCouponRewarded);
			FirebaseCouponBox.onCouponFailed.Add(OnCouponRewardFailed);

			// When no default is configured, the label's scene-authored text becomes the text that
			// each Open restores.
			if (string.IsNullOrEmpty(m_szDefaultMsg) && m_txtMessage != null)
				m_szDefaultMsg = m_txtMessage.text;
		}
	}
}
