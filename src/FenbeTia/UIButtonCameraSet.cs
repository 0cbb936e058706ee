/*
 * One button per named camera. Clicking either switches to the camera named m_szCamName or moves
 * toward it. A highlight object is shown only while that name matches the uiName of the active
 * camera or of a move's target. Handlers are registered in Start, which also syncs with the
 * current camera, and are removed in OnDestroy.
 */
using ObvaTro;
using UnityEngine;
using UnityEngine.UI;

namespace FenbeTia
{
    public class UIButtonCameraSet : MonoBehaviour
    {
        [SerializeField]
        private Text m_txtName = null;
        [SerializeField]
        private GameObject m_objActivated = null;
        [Header("==========================")]
        [SerializeField]
        private bool   m_bChangeCamera  = false;
        [SerializeField]
        private string m_szCamName     = string.Empty;
        [SerializeField]
        private float m_fMoveDuration = 1;

        public void OnClick()
        {
            // When true, the view switches at once. When false, the camera is moved there over
            // m_fMoveDuration seconds.
            if (m_bChangeCamera == true)
                CameraInGame.ActiveCamera(m_szCamName);
            else
                CameraInGame.MoveCamera(m_szCamName, m_fMoveDuration);
        }

        private void OnActiveCamera(CameraInGame argCam)
        {
            if (argCam == null)
                return;

            // This is a C# string ==, an exact ordinal comparison, so the name must match the
            // camera's uiName character for character. A null camera above leaves the highlight as
            // it was.
            bool bOn = m_szCamName == argCam.uiName;
            m_objActivated.SafeSetActive(bOn);
        }

        private void OnStartCameraMove(CameraInGame argMoveCam, CameraInGame argTargetCam)
        {
            // The highlight moves to the target button when a move begins.
            OnActiveCamera(argTargetCam);
        }

        private void OnDestroy()
        {
            CameraInGame.onActiveCamera.Delete(OnActiveCamera);
            CameraInGame.onStartCameraMove.Delete(OnStartCameraMove);
        }

        private void Start()
        {
            if (m_txtName != null)
                m_txtName.SetLocalizedText(m_szCamName);
            CameraInGame.onActiveCamera.Add(OnActiveCamera);
            CameraInGame.onStartCameraMove.Add(OnStartCameraMove);

            OnActiveCamera(CameraInGame.currentCamera);
        }
    }
}
