/*
 * Copies the rotation of an assigned camera onto this object every frame, so it and its children
 * stay turned the same way as the camera.
 */
using ObvaTro;
using UnityEngine;

namespace ObvaTro
{
    /// <summary>
    /// 빌보드 설정.
    /// </summary>
    public class MonoBillboardRoot : CachedMonoBehaviour
    {
        /// <summary>
        /// 카메라 설정.
        /// </summary>
        [SerializeField]
        private Camera      m_camera    = null;
        private Transform   m_tfCamera   = null;

        #region MonoBehaviour.
        private void Start()
        {
            // The camera is read only at Start; a null camera, or one assigned later, leaves the
            // rotation untouched.
            if(m_camera != null)
            {
                m_tfCamera  = m_camera.transform;
            }
        }

        private void Update()
        {
            if(m_tfCamera != null)
            {
                transform.rotation  = m_tfCamera.rotation;
            }
        }
        #endregion
    }
}
