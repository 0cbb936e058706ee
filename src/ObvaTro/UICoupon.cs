/*
 * Popup where the player types a coupon code and sends it to CouponManager. The outcome comes back
 * through CouponManager and FirebaseCouponBox events subscribed in Start. A failure shows a
 * localized error text, and either reward event closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

namespace ObvaTro
{
    public class UICoupon : UIPopupGlobal<UICoupon>
    {
        [SerializeField]
        private Text m_txtErrorMsg;
        [SerializeField]
        private InputField m_inputCoupon;

        /// <summary>
        /// Each opening starts with no error text and an empty input field.
        /// </summary>
        public override void Open(EventEx.On onClose = null)
        {
            base.Open(onClose);

            SetMessage(string.Empty);
            if (m_inputCoupon != null) m_inputCoupon.text = string.Empty;
        }

        /// <summary>
        /// An empty message clears the text; anything else is treated as a localization key.
        /// </summary>
        void SetMessage(string argMessage)
        {
            if (m_txtErrorMsg != null)
            {
                if (string.IsNullOrEmpty(argMessage))
                    m_txtErrorMsg.ClearText();
                else
                    m_txtErrorMsg.SetLocalizedText(argMessage);
            }
        }

        void OnInputCoupon(string argCoupon)
        {
            DebugEmpty.LogFormat("OnInputCoupon({0})", argCoupon);

            CouponManager.ReqUseCoupon(argCoupon);
        }

        /// <summary>
        /// When the input field is unassigned, an empty code is sent.
        /// </summary>
        public void OnClickOk()
        {
            string couponString = string.Empty;
            if (m_inputCoupon != null) couponString = m_inputCoupon.text;
            DebugEmpty.LogFormat("OnClickOk() - code = {0}", couponString);
            OnInputCoupon(couponString);
        }

        /// <summary>
        /// Any edit clears the error left from the previous attempt.
        /// </summary>
        public void OnCouponInputChanged(string argInput)
        {
            SetMessage(string.Empty);
        }

        /// <summary>
        /// Maps each CouponManager error to a localization key; any value not listed falls through
        /// to the not-initialized message.
        /// </summary>
        void OnCouponFailed(string argCouponID, CouponManager.ERROR argError)
        {
            string argMessage = string.Empty;
            if (argError == CouponManager.ERROR.NOT_EXIST)
            {
                argMessage = "TXT_COUPON_ERROR_WRONG_CODE";
            }
            else if(argError == CouponManager.ERROR.REWARDED)
            {
                argMessage = "TXT_COUPON_ERROR_ALREADY_USED_COUPON";
            }
            else if(argError == CouponManager.ERROR.REWARDED_GROUP)
            {
                argMessage = "TXT_COUPON_ERROR_ALREADY_USED_GROUP";
            }
            else
            {
                argMessage = "TXT_COUPON_ERROR_NOT_INITIALIZED";
            }
            
            SetMessage(argMessage);
        }
        /// <summary>
        /// Closing the popup is the only handling here; the reward data is not used.
        /// </summary>
        void OnCouponRewarded(string argCouponID, InCouponData argCoupon)
        {
            ReqClose(); 
        }

        void OnFirebaseCouponRewarded(FirebaseCouponData argCoupon)
        {
            ReqClose();
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Removes exactly the three handlers added in Start so the static events stop calling
            // into a destroyed popup.
            CouponManager.onCouponFailed.Delete(OnCouponFailed);
            CouponManager.onCouponRewarded.Delete(OnCouponRewarded);
            FirebaseCouponBox.onFirebaseCouponRewarded.Delete(OnFirebaseCouponRewarded);
        }
        // Use this for initialization
        void Start()
        {
            CouponManager.onCouponFailed.Add(OnCouponFailed);
            CouponManager.onCouponRewarded.Add(OnCouponRewarded);
            FirebaseCouponBox.onFirebaseCouponRewarded.Add(OnFirebaseCouponRewarded);
            // Enter in the input field submits through the same path as the OK button.
            m_inputCoupon.AddListnerOnEnter(OnInputCoupon, true);
            // Leaves the popup hidden after wiring, until it is opened.
            CloseSilently();
        }
        
    }
}
