using System.Collections.Generic;
using UnityEngine;
using ObvaTro;

namespace FenbeTia
{
    /// <summary>
    /// 맵 스폰 위치 타겟 구조체입니다.
    /// </summary>
    public struct NMapSpawnLocater
    {
        #region [private 변수]
        private Vector3 m_dirForward;
        private List<Vector3> m_lstPositions;
        private float m_fRandomDistance;
        #endregion

        #region [Properties]
        /// <summary>
        /// 정면 방향
        /// </summary>
        public Vector3 forward
        {
            get { return m_dirForward; }
        }
        #endregion

        #region [constructor]
        /// <summary>
        /// 구조체를 생성하며 정면 방향과 포지션 리스트를 설정합니다.
        /// </summary>
        /// <param name="argForward">정면 방향</param>
        /// <param name="argPositions">포지션 리스트</param>
        public NMapSpawnLocater(Vector3 argForward, List<Vector3> argPositions)
        {
            m_dirForward = argForward;

            // The caller's list is stored by reference, not copied.
            m_lstPositions = argPositions;

            m_fRandomDistance = 0f;

            // Jitter is 30% of the spacing between the first two positions. Positions 2 units
            // apart give a radius of 0.6. With fewer than two positions the jitter is 0.
            if (m_lstPositions != null && m_lstPositions.Count > 1)
            {
                m_fRandomDistance = Vector3.Distance(m_lstPositions[0], m_lstPositions[1]) * 0.3f;
            }
        }
        #endregion

        #region [메서드]

        /// <summary>
        /// 인덱스에 해당되는 위치를 반환
        /// </summary>
        /// <param name="argIndex">인덱스</param>
        /// <returns>위치 정보</returns>
        public Vector3 GetPosition(int argIndex)
        {
            // An out-of-range index returns Vector3.zero rather than throwing.
            return m_lstPositions.SafeGetAt(argIndex, Vector3.zero);
        }

        /// <summary>
        /// 인덱스에 해당되는 위치에 랜덤 오프셋이 더해진 위치 정보를 반환합니다.
        /// </summary>
        /// <param name="argIndex">인덱스</param>
        /// <returns>위치 정보</returns>
        public Vector3 GetPositionRandom(int argIndex)
        {
            Vector3 v = GetPosition(argIndex);

            Vector2 r = Random.insideUnitCircle * m_fRandomDistance;

            // The offset is applied on x and z only, so height is kept.
            return new Vector3(v.x + r.x, v.y, v.z + r.y);
        }
        #endregion
    }
}
