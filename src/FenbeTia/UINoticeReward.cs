/*
 * Builds a short toast notice at runtime under m_tfRoot. Each SetTitle call instantiates one new
 * text line, and SetRewards adds one currency row per non-empty amount. Every handler clears the
 * old content, adds lines, then calls Close and Open to restart the popup. Open starts the
 * auto-close and a coroutine that resizes m_tfFrame to match the root once layout has run. Start
 * subscribes the handlers to storage, ad bonus, low-frame and merge-material events.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace FenbeTia
{
    /// <summary>
    /// 보상지급 알림창
    /// </summary>
    public class UINoticeReward : ObvaTro.UIPopupGlobal<UINoticeReward>
    {
        [SerializeField] private RectTransform m_tfRoot = null;
        [SerializeField] private Text m_prefabTitle = null;
        [SerializeField] private UICurrencyAmount m_prefabReward = null;
        [SerializeField] private RectTransform m_tfFrame = null;

        /// <summary>
        /// Destroys every child line under the root, so each notice starts from an empty list.
        /// </summary>
        private void ClearNotice()
        {
            ObvaTro.TransformExtension.DestroyChildren(m_tfRoot);
        }

        /// <summary>
        /// Adds a new line on each call rather than replacing text. Two calls in a row therefore
        /// give a two-line message, as the storage-full and effects-off notices use.
        /// </summary>
        private void SetTitle(string szTitle)
        {
            if (m_tfRoot == null)
                return;

            if (m_prefabTitle == null)
                return;

            Text txtTitle = Instantiate(m_prefabTitle, m_tfRoot);
            if (txtTitle == null)
                return;

            ObvaTro.TextEx.SetLocalizedText(txtTitle, szTitle);
        }

        /// <summary>
        /// Creates one currency row per non-empty amount. A missing root, a missing prefab or a
        /// null array adds nothing.
        /// </summary>
        private void SetRewards(params CurrencyAmount[] argAmounts)
        {
            if(m_tfRoot == null || m_prefabReward == null)
                return;

            if (argAmounts == null)
                return;
            
            int nLength = argAmounts.Length;
            for (int i = 0; i < nLength; ++i)
            {
                if (argAmounts[i].isEmpty)
                    continue;

                var obj = Instantiate(m_prefabReward, m_tfRoot);
                if (obj == null)
                    continue;

                obj.SetAmount(argAmounts[i]);
            }
        }

        public override void Open(ObvaTro.EventEx.On onClose = null)
        {
            base.Open(onClose);

            StartAutoClose();
            StartCoroutine(CoResizeFrame());
        }

        /// <summary>
        /// Waits for the end of the frame, after this frame's layout pass, so that the root's size
        /// includes the lines just added before it is copied to the frame.
        /// </summary>
        private IEnumerator CoResizeFrame()
        {
            if (m_tfFrame == null || m_tfRoot == null)
                yield break;

            yield return new WaitForEndOfFrame();
            m_tfFrame.sizeDelta = m_tfRoot.sizeDelta;
        }

        #region Event
        private void OnConquestIncomes(List<CurrencyAmount> argTotalIncomes)
        {
            ClearNotice();

            // A null or empty income list means the storage is full, and that message is shown as
            // two lines instead of rewards.
            if(argTotalIncomes != null && argTotalIncomes.Count > 0)
            {
                SetTitle("점령지 세금 저장");
                SetRewards(argTotalIncomes.ToArray());
            }
            else
            {
                SetTitle("저장소가 가득찼습니다.");
                SetTitle("더 이상 세금을 저장할 수 없습니다.");
            }

            // Close and then Open restarts the popup and its timers even if a notice is already
            // showing.
            Close();
            Open();
        }

        private void OnWatchAdGoldReward(double argAmount)
        {
            ClearNotice();

            SetTitle("골드보너스 광고보기");
            SetRewards(new CurrencyAmount(CURRENCY.GOLD, argAmount));

            Close();
            Open();
        }

        /// <summary>
        /// Shown for every collection, doubled or not. For a doubled collection, UIDialogRewards
        /// also opens its own dialog.
        /// </summary>
        private void OnCollectStorage(List<CurrencyAmount> argAmounts, bool argDouble)
        {
            ClearNotice();

            SetTitle("저장소 재화 수거");
            SetRewards(argAmounts.ToArray());

            Close();
            Open();
        }

        private void OnAutoFxOffOnLowFrame()
        {
            ClearNotice();

            SetTitle("렉이 탐지 되어서 이펙트 효과를 껐습니다.");
            SetTitle("이펙트 효과는 옵션에서 다시 켤 수 있습니다.");

            Close();
            Open();

        }

        private void OnCantAddMergeMaterialAnyMore()
        {
            ClearNotice();

            SetTitle("재료가 이미 충분합니다.");

            Close();
            Open();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            NUserManager.onAutoFxOffOnLowFrame.Delete(OnAutoFxOffOnLowFrame);

            NUserManager.onGoldAdBonusRewarded.Delete(OnWatchAdGoldReward);
            
            NConquestManager.onConquestStorage.Delete(OnConquestIncomes);
            NConquestManager.onCollectStorage.Delete(OnCollectStorage);

            UIItemManage.onCantAddMergeMaterialAnyMore.Delete(OnCantAddMergeMaterialAnyMore);
            
        }

        void Start()
        {
            NUserManager.onAutoFxOffOnLowFrame.Add(OnAutoFxOffOnLowFrame);

            NUserManager.onGoldAdBonusRewarded.Add(OnWatchAdGoldReward);

            NConquestManager.onConquestStorage.Add(OnConquestIncomes);
            NConquestManager.onCollectStorage.Add(OnCollectStorage);

            UIItemManage.onCantAddMergeMaterialAnyMore.Add(OnCantAddMergeMaterialAnyMore);

            CloseSilently();
        }
        #endregion
    }
}
