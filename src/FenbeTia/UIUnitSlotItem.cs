/*
 * Deck slot markers drawn over the game world. SlotInfo pairs a slot index with a deck type and is
 * the value of the static selectedSlot, which every marker observes. Each UIUnitSlotItem watches
 * the slot count for its deck type and projects its in-game transform from the game camera into UI
 * space. It hides while the camera moves, or when its index is beyond the count, and plays an
 * unlock effect when a hidden slot comes back. Clicking a marker selects it and opens the hero
 * list for that slot.
 */
using UnityEngine;
using UnityEngine.UI;
using ObvaTro;

namespace FenbeTia
{
    [System.Serializable]
    public struct SlotInfo
    {
        [SerializeField] private int m_iSlotIndex;
        [SerializeField] private DECK_TYPE m_eDeckType;

        public SlotInfo(int argSlotIndex, DECK_TYPE argDeckType)
        {
            m_iSlotIndex = argSlotIndex;
            m_eDeckType = argDeckType;
        }

        public int slotIndex { get { return m_iSlotIndex; } }
        public DECK_TYPE deckType { get { return m_eDeckType; } }

        /// <summary>
        /// Marks the state where no slot is selected: index -1 with DECK_TYPE.NONE.
        /// </summary>
        public static readonly SlotInfo Empty = new SlotInfo(-1, DECK_TYPE.NONE);

        /// <summary>
        /// Both fields must match; != is the exact negation, and Equals and GetHashCode agree with
        /// it.
        /// </summary>
        public static bool operator ==(SlotInfo lhs, SlotInfo rhs)
        {
            if (lhs.deckType == rhs.deckType && lhs.slotIndex == rhs.slotIndex)
                return true;
            return false;
        }

        public static bool operator !=(SlotInfo lhs, SlotInfo rhs)
        {
            if (lhs.deckType != rhs.deckType || lhs.slotIndex != rhs.slotIndex)
                return true;
            return false;
        }

        public override bool Equals(object obj)
        {
            if ((obj is SlotInfo) == false)
                return false;

            var cmp = (SlotInfo)obj;
            return m_iSlotIndex == cmp.m_iSlotIndex && m_eDeckType == cmp.m_eDeckType;
        }

        public override int GetHashCode()
        {
            // Mixes both fields with a fixed seed and multiplier, so equal values always hash
            // alike.
            var hashCode = -2016903819;
            hashCode = hashCode * -1521134295 + m_iSlotIndex.GetHashCode();
            hashCode = hashCode * -1521134295 + m_eDeckType.GetHashCode();
            return hashCode;
        }
    }

    public class UIUnitSlotItem : CachedMonoBehaviour
    {
        /// <summary>
        /// Shared selection: each marker observes it to toggle its highlight, and ClearSelectedSlot
        /// resets it to Empty.
        /// </summary>
        public static EventEx.Value<SlotInfo> selectedSlot = new EventEx.Value<SlotInfo>(SlotInfo.Empty);
        public static SlotInfo selectedSlotInfo { get { return selectedSlot.value; } }

        [SerializeField] private GameObject m_objSelected = null;
        [SerializeField] private GameObject m_objSlotNo = null;
        [SerializeField] private Text m_txtSlotNo = null;

        /// <summary>
        /// Set when the marker is hidden for lack of a transform or slot count; the next successful
        /// UpdatePosition clears it and plays the unlock effect.
        /// </summary>
        private bool m_bClosed = false;
        private Transform m_tfSlotInGame = null;
        private DECK_TYPE m_eDeckType = DECK_TYPE.NONE;
        private int m_iSlotIndex = -1;

        public static void ClearSelectedSlot()
        {
            selectedSlot.value = SlotInfo.Empty;
        }

        /// <summary>
        /// The deck type is set first, so the observer is on the right slot count before
        /// InitPosition reads it. Hero slots then show a 1-based number, so index 0 shows "1".
        /// </summary>
        public void Initialize(DECK_TYPE argType, int argSlot)
        {
            SetDeckType(argType);
            m_iSlotIndex = argSlot;

            InitPosition();

            OnSelectedSlot(selectedSlotInfo);

            var showSlotNo = argType == DECK_TYPE.HERO;

            m_objSlotNo.SafeSetActive(showSlotNo);

            if (showSlotNo && m_txtSlotNo != null)
                m_txtSlotNo.text = (m_iSlotIndex + 1).ToString();
        }

        private void InitPosition()
        {
            m_tfSlotInGame = NMapSettings.ReqGetUnitTransform(m_eDeckType, m_iSlotIndex);

            // The slot-count object is converted to int, as in OnSlotCount.
            UpdatePosition(NUserManager.GetSlotCount(m_eDeckType, false));
        }

        private void UpdatePosition(int argSlotCount)
        {
            // For example, a count of 3 hides the markers at index 3 and up.
            if (m_tfSlotInGame == null || argSlotCount <= m_iSlotIndex)
            {
                gameObject.SetActive(false);
                m_bClosed = true;
                return;
            }

            // Projects world to viewport through the game camera, then viewport to world through
            // the UI camera; zeroing the anchored Z keeps the marker on the canvas plane.
            transform.position = WorldPosToUiPos(UIEventManager.uiCamera, CameraInGame.current, m_tfSlotInGame.position);
			var rectTransform = transform as RectTransform;
			if(rectTransform != null)
				rectTransform.anchoredPosition3D = rectTransform.anchoredPosition3D.NewSetZ(0);
			gameObject.SetActive(true);

            // Only the change from hidden to shown plays the effect, so ordinary repositioning
            // does not replay it.
            if (m_bClosed)
            {
                m_bClosed = false;
                EffectManager.AttachEffect("Ui_Unlock", transform);
            }
        }

        /// <summary>
        /// Moves the OnSlotCount observer from the old deck's slot count to the new one and does
        /// nothing when the type is unchanged; OnDestroy calls it with NONE to detach from the
        /// current deck.
        /// </summary>
        private void SetDeckType(DECK_TYPE argDeckType)
        {
            if (m_eDeckType == argDeckType)
                return;

            if (m_eDeckType != DECK_TYPE.NONE)
            {
                var prevSlotCount = NUserManager.GetSlotCount(m_eDeckType, false);
                if (prevSlotCount != null)
                    prevSlotCount.DelObserver(OnSlotCount);
            }

            m_eDeckType = argDeckType;

            var slotCount = NUserManager.GetSlotCount(m_eDeckType, false);
            if (slotCount != null)
                slotCount.AddObserver(OnSlotCount, false);
        }

        public void OnClick()
        {
            // The selection is set before the hero list opens, so every marker updates its
            // highlight and the list receives the same SlotInfo.
            selectedSlot.value = new SlotInfo(m_iSlotIndex, m_eDeckType);

            UIHeroList.RequestOpen(selectedSlot.value);
        }

        private void OnSlotCount(ObvaTro.ObservableType.ObEncInt argSlotCount)
        {
            int count = argSlotCount;
            UpdatePosition(count);
        }

        public void OnSelectedSlot(SlotInfo argSlotInfo)
        {
            var selected = false;
            if (argSlotInfo.deckType == m_eDeckType && argSlotInfo.slotIndex == m_iSlotIndex)
                selected = true;

            m_objSelected.SafeSetActive(selected);
        }


        private void OnActiveCamera(CameraInGame argCam)
        {
            UpdatePosition(NUserManager.GetSlotCount(m_eDeckType, false));
        }

        private void OnStartMoveCamera(CameraInGame argMoveCam, CameraInGame argTargetCam)
        {
            // Hidden without setting m_bClosed, so when the move finishes the marker reappears
            // without the unlock effect.
            gameObject.SetActive(false);
        }

        private void OnFinishMoveCamera(CameraInGame argMoveCam, CameraInGame argTargetCam)
        {
            UpdatePosition(NUserManager.GetSlotCount(m_eDeckType, false));
        }

        private void OnDestroy()
        {
            SetDeckType(DECK_TYPE.NONE);
            selectedSlot.DelObserver(OnSelectedSlot);

            CameraInGame.onActiveCamera.Delete(OnActiveCamera);
            CameraInGame.onStartCameraMove.Delete(OnStartMoveCamera);
            CameraInGame.onFinishCameraMove.Delete(OnFinishMoveCamera);
        }

        private void Start()
        {
            selectedSlot.AddObserver(OnSelectedSlot, false);

            CameraInGame.onActiveCamera.Add(OnActiveCamera);
            CameraInGame.onStartCameraMove.Add(OnStartMoveCamera);
            CameraInGame.onFinishCameraMove.Add(OnFinishMoveCamera);

            // A marker created during a camera move starts hidden, and OnFinishMoveCamera shows
            // it.
            if (CameraInGame.currentCamera.isMoving)
            {
                gameObject.SetActive(false);
            }
        }

        public static Vector3 WorldPosToUiPos(Camera uiCam, Camera worldCam, Vector3 gamePosition)
        {
            // With either camera missing it returns the zero vector, so the marker lands at the
            // world origin.
            if (uiCam == null || worldCam == null)
                return Vector3.zero;

            return uiCam.ViewportToWorldPoint(worldCam.WorldToViewportPoint(gamePosition));
        }
    }
}
