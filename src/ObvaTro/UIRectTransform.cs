/*
 * Switches a RectTransform's anchors, pivot and offsets to a layout stored for the current screen
 * orientation. Awake captures the layout the object starts with as the default setting for
 * m_defaultOrientation. Start registers ApplyOrientationTransform with UIEventManager's
 * orientation event, and OnDestroy removes it. On each change the default is checked first and
 * then the array in order, and the first setting whose orientation matches is applied. If none
 * matches, the transform keeps its current layout.
 */
using UnityEngine;

namespace ObvaTro
{
    [RequireComponent(typeof(RectTransform))]
    public class UIRectTransform : MonoBehaviour
    {
        /// <summary>
        /// One serialized layout snapshot, tagged with the orientation it belongs to.
        /// </summary>
        [System.Serializable]
        public struct TransformSetting
        {
            public Vector2 m_offsetMax;
            public Vector2 m_offsetMin;
            public Vector2 m_pivot;
            public Vector2 m_anchorMax;
            public Vector2 m_anchorMin;
            [SerializeField]
            private ScreenOrientation m_orientation;

            public ScreenOrientation screenOrientation { get { return m_orientation; } }

            public void LoadSetting(RectTransform rectTransform)
            {
                if (rectTransform == null)
                {
                    return;
                }

                // Anchors and pivot are set before the offsets, because offsets are measured from
                // the anchors; writing the offsets last leaves them exactly as stored.
                rectTransform.anchorMin = m_anchorMin;
                rectTransform.anchorMax = m_anchorMax;
                rectTransform.pivot = m_pivot;
                rectTransform.offsetMin = m_offsetMin;
                rectTransform.offsetMax = m_offsetMax;
            }

            public void SaveSetting(ScreenOrientation orientation, RectTransform rectTransform)
            {
                // The orientation tag is stored even when rectTransform is null; in that case the
                // layout values keep what they held before.
                m_orientation = orientation;
                if (rectTransform != null)
                {
                    m_anchorMin = rectTransform.anchorMin;
                    m_anchorMax = rectTransform.anchorMax;
                    m_pivot = rectTransform.pivot;
                    m_offsetMin = rectTransform.offsetMin;
                    m_offsetMax = rectTransform.offsetMax;
                }
            }
        }

        [SerializeField]
        private ScreenOrientation m_defaultOrientation = ScreenOrientation.LandscapeLeft;

        [SerializeField]
        private TransformSetting m_defaultSetting;

        [SerializeField]
        private TransformSetting[] m_arrSettings = new TransformSetting[0];

        [SerializeField]
        private RectTransform m_transform;

        private ScreenOrientation m_currentOrientation;


        private void ApplyOrientationTransform(ScreenOrientation newOrientation)
        {
            // Repeated notifications for the same orientation do nothing. m_currentOrientation
            // starts at the enum's default value, so a first notification with that value is also
            // ignored.
            if (m_currentOrientation == newOrientation)
            {
                return;
            }

            m_currentOrientation = newOrientation;


            // The default setting wins over any array entry with the same orientation.
            if (m_defaultSetting.screenOrientation == m_currentOrientation)
            {
                m_defaultSetting.LoadSetting(m_transform);
                return;
            }

            for (int i = 0; i < m_arrSettings.Length; i++)
            {
                if (m_arrSettings[i].screenOrientation == m_currentOrientation)
                {
                    m_arrSettings[i].LoadSetting(m_transform);
                    break;
                }
            }
        }



        private void OnDestroy()
        {
            UIEventManager.onScreenOrientation.DelObserver(ApplyOrientationTransform);
        }

        private void Awake()
        {
            if (m_transform == null)
            {
                m_transform = GetComponent<RectTransform>();
            }

            // Awake runs before Start, where the observer is added, so the default snapshot holds
            // the starting layout before any orientation is applied.
            m_defaultSetting.SaveSetting(m_defaultOrientation, m_transform);
        }

        private void Start()
        {
            UIEventManager.onScreenOrientation.AddObserver(ApplyOrientationTransform, true);
        }
    }
}
