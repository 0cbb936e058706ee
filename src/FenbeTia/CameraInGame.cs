using System.Collections.Generic;
using ObvaTro;
using UnityEngine;

namespace FenbeTia
{
    /// <summary>
    /// One named game camera (its uiName is the lookup name and the localization key, e.g.
    /// "QUARTER" or "TOP"). Exactly one is active at a time. A move takes the active camera from its
    /// own pose to the target's pose over the duration; at the end the target becomes the active
    /// camera and the moving one goes back to its own pose.
    /// </summary>
    public class CameraInGame : MonoBehaviour
    {
        public static EventEx.Type<CameraInGame> onActiveCamera = new EventEx.Type<CameraInGame>();
        /// <summary>(moving camera, target camera)</summary>
        public static EventEx.Type<CameraInGame, CameraInGame> onStartCameraMove = new EventEx.Type<CameraInGame, CameraInGame>();
        public static EventEx.Type<CameraInGame, CameraInGame> onFinishCameraMove = new EventEx.Type<CameraInGame, CameraInGame>();

        static readonly List<CameraInGame> s_cameras = new List<CameraInGame>();

        public static CameraInGame currentCamera { get; private set; }

        /// <summary>
        /// The Unity camera of the active game camera.
        /// </summary>
        public static Camera current
        {
            get { return currentCamera != null ? currentCamera.m_camera : null; }
        }

        public string uiName = string.Empty;
        [SerializeField] float m_shakeDuration = 0.2f;
        [SerializeField] float m_shakeAmount = 0.1f;

        Camera m_camera;
        Vector3 m_homePosition;
        Quaternion m_homeRotation;

        CameraInGame m_moveTarget;
        float m_moveDuration;
        float m_moveTime;
        Vector3 m_moveFromPosition;
        Quaternion m_moveFromRotation;

        float m_shakeRemain;
        Vector3 m_shakeOffset;

        public bool isMoving
        {
            get { return m_moveTarget != null; }
        }

        //============================================
        // static
        //============================================
        static CameraInGame Find(string argName)
        {
            CameraInGame cam = s_cameras.Find(c => c.uiName == argName);
            if (cam == null)
                DebugEmpty.LogWarningFormat("CameraInGame.Find({0}) is failed - no such camera", argName);
            return cam;
        }

        /// <summary>
        /// Switches at once; a move in progress is dropped.
        /// </summary>
        public static void ActiveCamera(string argName)
        {
            CameraInGame target = Find(argName);
            if (target == null)
                return;

            if (currentCamera != null)
                currentCamera.StopMove();

            SetCurrent(target);
            onActiveCamera.Call(target);
        }

        /// <summary>
        /// Moving to the camera already active and still does nothing; a new target during a move
        /// takes over from where the camera is.
        /// </summary>
        public static void MoveCamera(string argName, float argDuration)
        {
            CameraInGame target = Find(argName);
            if (target == null)
                return;

            CameraInGame mover = currentCamera;
            if (mover == null || argDuration <= 0f)
            {
                ActiveCamera(argName);
                return;
            }

            if (mover == target && !mover.isMoving)
                return;

            mover.m_moveTarget = target;
            mover.m_moveDuration = argDuration;
            mover.m_moveTime = 0f;
            mover.m_moveFromPosition = mover.transform.position - mover.m_shakeOffset;
            mover.m_moveFromRotation = mover.transform.rotation;

            onStartCameraMove.Call(mover, target);
        }

        public static void ShakeCamera()
        {
            if (currentCamera == null)
                return;

            currentCamera.m_shakeRemain = currentCamera.m_shakeDuration;
        }

        static void SetCurrent(CameraInGame argCamera)
        {
            currentCamera = argCamera;
            foreach (CameraInGame cam in s_cameras)
            {
                if (cam.m_camera != null)
                    cam.m_camera.enabled = cam == argCamera;
            }
        }

        //============================================
        // instance
        //============================================
        void StopMove()
        {
            if (m_moveTarget == null)
                return;

            m_moveTarget = null;
            transform.position = m_homePosition + m_shakeOffset;
            transform.rotation = m_homeRotation;
        }

        void Awake()
        {
            m_camera = GetComponent<Camera>();

            s_cameras.Add(this);
            // The first camera found becomes active until one is chosen by name.
            if (currentCamera == null)
                SetCurrent(this);
            else if (m_camera != null)
                m_camera.enabled = false;
        }

        /// <summary>
        /// The pose the camera was placed at, which it goes back to after moving.
        /// </summary>
        void Start()
        {
            m_homePosition = transform.position;
            m_homeRotation = transform.rotation;
        }

        void OnDestroy()
        {
            s_cameras.Remove(this);
            if (currentCamera == this)
                currentCamera = null;
        }

        void Update()
        {
            // The shake offset of the last frame comes off before the pose is worked out.
            transform.position -= m_shakeOffset;
            m_shakeOffset = Vector3.zero;

            if (m_moveTarget != null)
            {
                m_moveTime += Time.deltaTime;
                float t = Mathf.Clamp01(m_moveTime / m_moveDuration);
                // Eases in and out.
                float s = t * t * (3f - 2f * t);
                Transform targetTf = m_moveTarget.transform;
                transform.position = Vector3.Lerp(m_moveFromPosition, targetTf.position, s);
                transform.rotation = Quaternion.Slerp(m_moveFromRotation, targetTf.rotation, s);

                if (t >= 1f)
                {
                    CameraInGame target = m_moveTarget;
                    StopMove();
                    SetCurrent(target);
                    onFinishCameraMove.Call(this, target);
                    // The target may be shaken from now on; this camera is off.
                    m_shakeRemain = 0f;
                }
            }

            if (m_shakeRemain > 0f)
            {
                m_shakeRemain -= Time.deltaTime;
                m_shakeOffset = new Vector3(Random.Range(-m_shakeAmount, m_shakeAmount), Random.Range(-m_shakeAmount, m_shakeAmount), 0f);
                transform.position += m_shakeOffset;
            }
        }
    }
}
