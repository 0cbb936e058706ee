/*
 * A popup that offers gold for watching an ad. It opens only when NUserManager.onGoldAdBonus fires
 * with an amount, which Initialize writes into the label. Completing the ad sends the reward
 * request and hides the popup, and any stage start hides it too.
 */
using UnityEngine;
using UnityEngine.UI;

using ObvaTro;

namespace FenbeTia
{
    public class UIGoldWatchAd : UIPopupGlobal<UIGoldWatchAd>
    {
        [SerializeField]
        private Text m_txtRewardGold;

        /// <summary>
        /// The only path in this class that opens the popup.
        /// </summary>
        private void Initialize(double argAmount)
        {
            if(m_txtRewardGold != null)
            {
                m_txtRewardGold.text = argAmount.ToStringWithComma();
            }

            Open();
        }

        /// <summary>
        /// Closes right after sending the request, without waiting for a reply.
        /// </summary>
        public void OnWatchAdComplete()
        {
            NUserManager.ReqRewardWatchAdGold();
            
            CloseSilently();
        }

        //스테이지 시작 시 떠있는 문구 닫기.
        private void OnStartStage(IStageData argStageData, int argStageNo)
        {
            CloseSilently();
        }

        private void OnGoldAdBonus(double argAmount)
        {
            Initialize(argAmount);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            NGameController.onStartStage.Delete(OnStartStage);
            NUserManager.onGoldAdBonus.Delete(OnGoldAdBonus);
        }

        private void Start()
        {
            NGameController.onStartStage.Add(OnStartStage);
            NUserManager.onGoldAdBonus.Add(OnGoldAdBonus);

            CloseSilently();    //IndexStage -> Start()에서 Open() 될 수 있으므로 Start()에서 꺼줌.
        }
    }
}
