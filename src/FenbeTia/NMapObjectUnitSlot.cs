using ObvaTro;
using ObvaTro.ObservableType;
using UnityEngine;

namespace FenbeTia
{
    /// <summary>
    /// 출진 캐릭터 슬롯 개수에 따른 오브젝트 활성화/비활성화를 컨트롤하는 컴포넌트 클래스입니다.
    /// </summary>
    public class NMapObjectUnitSlot : NMapObjectBase
    {
        #region [public 변수]
        [SerializeField] private int m_iShowSlotCount = 0;
        [SerializeField] private GameObject[] m_objHides = null;
        #endregion

        #region [abstract 메서드 구현]
        /// <summary>
        /// Ties return false, so two slots with equal thresholds never outrank each other.
        /// </summary>
        public override bool IsHigherStepThan(NMapObjectBase argOther)
        {
            var other = argOther as NMapObjectUnitSlot;

            // 비활성화 상태이거나 타입이 다르다면 높은 단계 유형으로 인식
            if (other == null || other.gameObject.activeInHierarchy == false)
            {
                return true;
            }

            if (m_iShowSlotCount > other.m_iShowSlotCount)
            {
                return true;
            }

            return false;
        }
        #endregion

        #region [유니티 이벤트 함수]
        private void OnDestroy()
        {
            NUserManager.unitSlotCount.DelObserver(OnUnitSlotCount);
            NMapSettings.onMapType.Delete(OnMapType);
        }

        private void Start()
        {
            NUserManager.unitSlotCount.AddObserver(OnUnitSlotCount, true);
            NMapSettings.onMapType.Add(OnMapType);
        }
        #endregion

        #region [이벤트 처리 메서드]
        /// <summary>
        /// 출진 캐릭터 슬롯 개수 변경 이벤트 처리 메서드
        /// </summary>
        /// <param name="argCount">변경된 출진 캐릭터 슬롯 개수</param>
        private void OnUnitSlotCount(ObEncInt argCount)
        {
            bool isShow = argCount >= m_iShowSlotCount;

            // The base SetActive is used so that showing the object raises onActive.
            SetActive(isShow);

            // The hide objects are always in the opposite state to this object.
            m_objHides.SetActiveAll(!isShow);
        }

        /// <summary>
        /// 맵 유형이 변경되었을 시 호출됩니다.
        /// </summary>
        /// <param name="argMapType">맵 유형</param>
        /// <param name="argMapInstance">맵 인스턴스</param>
        private void OnMapType(MAP_TYPE argMapType, NMapSetInstance argMapInstance)
        {
            // An object that is inactive in the hierarchy is not refreshed here and waits for the
            // next slot count change.
            if (this.gameObject.activeInHierarchy)
            {
                OnUnitSlotCount(NUserManager.unitSlotCount);
            }
        }
        #endregion
    }
}
