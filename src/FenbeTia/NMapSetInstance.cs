using UnityEngine;
using ObvaTro;

namespace FenbeTia
{
    /// <summary>
    /// 맵들이 설정될 씬에 상주하는 인스턴스 컴포넌트 클래스
    /// </summary>
    public class NMapSetInstance : MonoBehaviour
    {
        #region [public, private 변수]
        [SerializeField] private GameObject[] m_mapObjects = null;
        [SerializeField] private Transform[] m_arrTfArchers = null;
        [SerializeField] private Transform[] m_arrTfHeroes = null;
        [SerializeField] private Transform[] m_arrTfCaptains = null;
        [SerializeField] private Transform[] m_arrTfTowers = null;
        [SerializeField] private Transform[] m_arrTfEnemyArchers = null;
		[SerializeField] private Transform m_tfEnemyArcherRoot = null;
		#endregion

		#region [Properties]
		/// <summary>
		/// 아처 배틀 유닛들이 설정될 Transform 배열
		/// </summary>
		public Transform[] archerTransforms
        {
            get { return m_arrTfArchers; }
        }

        /// <summary>
        /// 캐릭터 배틀 유닛들이 설정될 Transform 배열
        /// </summary>
        public Transform[] heroTransforms
        {
            get { return m_arrTfHeroes; }
        }

        /// <summary>
        /// 캡틴 배틀 유닛들이 설정될 Transform 배열
        /// </summary>
        public Transform[] captainTransforms
        {
            get { return m_arrTfCaptains; }
        }

        /// <summary>
        /// 타워 배틀 유닛들이 설정될 Transform 배열
        /// </summary>
        public Transform[] towerTransforms
        {
            get { return m_arrTfTowers; }
        }

        /// <summary>
        /// 적 아처 배틀 유닛들이 설정될 Transform 배열
        /// </summary>
        public Transform[] enemyArcherTransforms
        {
            get { return m_arrTfEnemyArchers; }
        }
        #endregion

        #region [public 메서드]
        /// <summary>
        /// 지정된 배틀 팀 유형과 인덱스 값에 해당되는 Transform 을 반환합니다.
        /// </summary>
        /// <param name="argType">배틀 팀 유형</param>
        /// <param name="argIndex">인덱스</param>
        /// <returns>Transform</returns>
        public Transform GetUnitTransform(DECK_TYPE argType, int argIndex)
		{
			// Archers and enemy archers are not reachable here. Other deck types, and out-of-range
			// indices, return null.
			switch (argType)
			{
				case DECK_TYPE.HERO:
					return heroTransforms.SafeGetAt(argIndex, null);
				case DECK_TYPE.TOWER:
					return towerTransforms.SafeGetAt(argIndex, null);
				case DECK_TYPE.CAPTAIN:
					return captainTransforms.SafeGetAt(argIndex, null);
			}

			return null;
        }

        /// <summary>
        /// 맵 오브젝트들을 활성화 여부를 설정합니다.
        /// </summary>
        /// <param name="argIsShow">활성화 여부</param>
        public void ShowMap(bool argIsShow)
        {
            // Every map object is toggled together. A new instance starts hidden from NMapType.
            m_mapObjects.SetActiveAll(argIsShow);
        }

        /// <summary>
        /// 적 아처들 위치를 조정합니다.
        /// </summary>
        /// <param name="argPos">포지션 값</param>
        public void SetEnemyArcherPos(float argPos)
        {
            if (m_tfEnemyArcherRoot != null)
            {
                // Only world x is changed, and all archer children move with the root. Nothing
                // happens if no root is assigned.
                m_tfEnemyArcherRoot.position = m_tfEnemyArcherRoot.position.NewSetX(argPos);
            }
        }
        #endregion
    }
}
