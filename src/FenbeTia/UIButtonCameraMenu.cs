/*
 * Collapsible camera menu. A click hides the button and reveals the menu items. Each camera
 * activation, and each start of a camera move, folds the menu back to the button and labels it
 * with the new camera's uiName. Start subscribes to the static CameraInGame events and syncs once
 * with the current camera, and OnDestroy removes the same two handlers.
 */
using UnityEngine;
using ObvaTro;
using UnityEngine.UI;

namespace FenbeTia
{
    public class UIButtonCameraMenu : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_objButton     = null;
        [SerializeField]
        private GameObject m_objMenuItems   = null;
        [SerializeField]
        private Text       m_txtName        = null;

        public void OnClickMenu()
        {
            m_objButton.SafeSetActive(false);
            m_objMenuItems.SafeSetActive(true);
        }

        private void OnActiveCamera(CameraInGame argCam)
        {
            // A null camera leaves both the label and the menu state untouched.
            if (argCam == null)
            {
                return;
            }

            if (m_txtName != null)
            {
                m_txtName.SetLocalizedText(argCam.uiName);
            }

            m_objButton.SafeSetActive(true);
            m_objMenuItems.SafeSetActive(false);
        }

        /// <summary>
        /// The label switches to the destination camera as soon as a move starts, not when the move
        /// ends.
        /// </summary>
        private void OnStartCameraMove(CameraInGame argMoveCam, CameraInGame argTargetCam)
        {
            OnActiveCamera(argTargetCam);
        }

        private void OnDestroy()
        {
            CameraInGame.onActiveCamera.Delete(OnActiveCamera);
            CameraInGame.onStartCameraMove.Delete(OnStartCameraMove);
        }

        private void Start()
        {
            CameraInGame.onActiveCamera.Add(OnActiveCamera);
            CameraInGame.onStartCameraMove.Add(OnStartCameraMove);

            // This is the initial sync. If no camera is current yet, the null guard keeps whatever
            // state the prefab was saved with.
            OnActiveCamera(CameraInGame.currentCamera);
        }
    }
}
