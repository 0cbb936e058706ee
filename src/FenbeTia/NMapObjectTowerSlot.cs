using ObvaTro;
using ObvaTro.ObservableType;
using UnityEngine;

namespace FenbeTia
{
    /// <summary>
    /// 타워 슬롯 개수에 따른 오브젝트 활성화/비활성화를 컨트롤하는 컴포넌트 클래스입니다.
    /// </summary>
    public class NMapObjectTowerSlot : CachedMonoBehaviour
    {
        #region [public,  private 변수]
        [SerializeField] private int m_iShowSlotCount = 0;
        #endregion

        #region [유니티 이벤트 함수]
        private void OnDestroy()
        {
            NUserManager.towerSlotCount.DelObserver(OnTowerSlotCount);
        }

        private void Start()
        {
            NUserManager.towerSlotCount.AddObserver(OnTowerSlotCount, true);
        }
        #endregion

        #region [이벤트 처리 메서드]
        /// <summary>
        /// 타워 슬롯 개수 변경 이벤트 처리 메서드
        /// </summary>
        /// <param name="argCount">변경된 타워 슬롯 개수</param>
        private void OnTowerSlotCount(ObEncInt argCount)
        {
            // The threshold is inclusive. A show count of 0 shows the object for any non-negative
            // count.
            gameObject.SetActive(argCount >= m_iShowSlotCount);
        }
        #endregion
    }
}
