/*
 * Shows its GameObject only while the observed castle level lies in a configured range,
 * subscribing in Start and unsubscribing in OnDestroy. Deactivating itself does not run OnDestroy,
 * so later level changes can show it again.
 */
using ObvaTro;
using ObvaTro.ObservableType;
using UnityEngine;

namespace FenbeTia
{
    /// <summary>
    /// 성 레벨에 따른 오브젝트 활성화/비활성화를 컨트롤하는 컴포넌트 클래스입니다.
    /// </summary>
    public class NMapObjectCastleLevel : CachedMonoBehaviour
    {
        #region [public, private 변수]
        [SerializeField] private int m_iShowLevel = 0;
        [SerializeField] private int m_iHideLevel = 0;
        #endregion

        #region [유니티 이벤트 함수]
        private void OnDestroy()
        {
            NUserManager.castleLevel.DelObserver(OnCastleLevel);
        }

        private void Start()
        {
            NUserManager.castleLevel.AddObserver(OnCastleLevel, true);
        }
        #endregion

        #region [이벤트 처리 메서드]
        /// <summary>
        /// 성 레벨 변경 이벤트 처리 메서드
        /// </summary>
        /// <param name="argLevel">변경된 성 레벨</param>
        private void OnCastleLevel(ObEncInt argLevel)
        {
            int level = argLevel;
            bool bActive = false;

            // A show level of 0 or less keeps it hidden. With show 3 and hide 6, levels 3 to 5 are
            // visible; a hide level of 0 hides it at every level.
            if (level >= m_iShowLevel && m_iShowLevel > 0 &&
                level < m_iHideLevel)
            {
                bActive = true;
            }

            gameObject.SetActive(bActive);
        }
        #endregion
    }
}
