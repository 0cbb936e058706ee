using ObvaTro;
using UnityEngine;

namespace FenbeTia
{
    /// <summary>
    /// 맵 오브젝트. 충돌한 공격 오브젝트에 충돌을 알립니다.
    /// </summary>
    public class NMapObject : MonoBehaviour
    {
        #region [유니티 이벤트 함수]
        private void OnCollisionEnter(Collision collision)
        {
            // Collisions and triggers share one handler.
            OnTriggerEnter(collision.collider);
        }

        private void OnCollisionExit(Collision collision)
        {
            // collision.rigidbody is the other body, not this map object's.
            collision.rigidbody.velocity = Vector3.zero;
        }

        private void OnTriggerEnter(Collider other)
        {
            NAttackObject attackObject = other.gameObject.GetComponent<NAttackObject>();

            if (attackObject != null)
            {
                attackObject.OnCollision(other, this);
            }
            else
            {
                // Anything other than an attack object that reaches a map object is logged as an
                // error.
                DebugEmpty.LogErrorFormat("MapObject.OnTriggerEnter({0}) is failed. attackObject is null", other.gameObject.name);
            }
        }
        #endregion
    }

    /// <summary>
    /// 맵 속성 오브젝트 기본 클래스.
    /// </summary>
    public abstract class NMapObjectBase : CachedMonoBehaviour
    {
        #region [public 변수]
        [SerializeField] private MAP_OBJECT_TYPE m_eObjectType;
        #endregion

        #region [event]
        /// <summary>
        /// 이 맵 속성 오브젝트가 활성화될 시 호출되는 이벤트
        /// </summary>
        public static EventEx.Type<NMapObjectBase> onActive;
        #endregion

        #region [abstract 메서드]
        /// <summary>
        /// 이 맵 속성 오브젝트가 상대 오브젝트보다 높은 단계의 유형인지를 검사합니다.
        /// </summary>
        /// <param name="argOther">비교 대상</param>
        /// <returns>높은 단계 유형 여부</returns>
        public abstract bool IsHigherStepThan(NMapObjectBase argOther);
        #endregion

        #region [property]
        /// <summary>
        /// 맵 속성 오브젝트 유형
        /// </summary>
        public MAP_OBJECT_TYPE objectType
        {
            get { return m_eObjectType; }
        }
        #endregion

        #region [virtual 메서드]
        /// <summary>
        /// 활성화 여부를 설정합니다. 활성화될 시 NMapObjectBase.onActive가 호출됩니다.
        /// </summary>
        /// <param name="argActive">활성화 여부</param>
        protected virtual void SetActive(bool argActive)
        {
            gameObject.SetActive(argActive);

            // The event fires only on activation, after the object is already active, so listeners
            // see it active.
            if (argActive == true)
            {
                NMapObjectBase.onActive.Call(this);
            }
        }
        #endregion
    }
}
