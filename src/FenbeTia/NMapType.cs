using UnityEngine;
using System.Collections;
using ObvaTro;

namespace FenbeTia
{
    /// <summary>
    /// 맵 유형 정보를 가지는 클래스
    /// </summary>
    [System.Serializable]
    public class NMapType
    {
        #region [public, private 변수]
        [SerializeField] private NMapSetInstance m_mapSetInstance = null;
        [SerializeField] private MAP_TYPE m_eType = MAP_TYPE.NORMAL;
        [SerializeField] private string m_szPrefabPath = string.Empty;
        #endregion

        #region [Properties]
        /// <summary>
        /// 맵 유형
        /// </summary>
        public MAP_TYPE type
        {
            get { return m_eType; }
        }

        /// <summary>
        /// 맵 인스턴스
        /// </summary>
        public NMapSetInstance mapInstance
        {
            get { return m_mapSetInstance; }
        }
        #endregion

        #region [이벤트 처리 메서드]
        /// <summary>
        /// 로드 완료 시 호출되는 이벤트 처리 메서드를 정의합니다.
        /// </summary>
        /// <param name="argInstance">맵 인스턴스</param>
        /// <param name="argParent">씬 Root Transform</param>
        private void OnLoadComplete(NMapSetInstance argInstance, Transform argParent)
        {
            // A failed load leaves any earlier instance in place.
            if (argInstance == null)
            {
                return;
            }

            if (argParent != null)
            {
                // The instance is parented to the scene root when one is given, otherwise it is
                // placed at the top level.
                m_mapSetInstance = Object.Instantiate<NMapSetInstance>(argInstance, argParent);
            }
            else
            {
                m_mapSetInstance = Object.Instantiate<NMapSetInstance>(argInstance);
            }

            if (m_mapSetInstance != null)
            {
                // New instances start hidden, and ShowMap(true) must be called to display them.
                m_mapSetInstance.ShowMap(false);
            }
        }
        #endregion

        #region [public 메서드]
        /// <summary>
        /// 맵 인스턴스를 로드합니다.
        /// </summary>
        /// <param name="argParent">씬 Root Transform</param>
        /// <returns>코루틴</returns>
        public IEnumerator CoLoadInstance(Transform argParent)
        {
            // 맵 인스턴스 로드
            yield return NResourceManager.ProcessLoad<NMapSetInstance>(ResourceCategoryType.Map, m_szPrefabPath, (resource) =>
            {
                 // Loading and instantiation finish inside this callback, so the instance exists
                 // once the coroutine completes.
                 OnLoadComplete(resource, argParent);
            });
        }
        #endregion
    }
}
