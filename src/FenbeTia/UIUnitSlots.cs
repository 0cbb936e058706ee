/*
 * Popup that creates one slot marker per member entry of the user's hero, tower and captain decks,
 * once, when PlayScene reports ready. Markers are clones of m_uiSlotItem placed under m_objRoot,
 * or under this transform when that is null, and each is initialized with its deck type and index.
 */
using UnityEngine;
using ObvaTro;

namespace FenbeTia
{
	public class UIUnitSlots : UIPopupBase
	{
        [SerializeField] private UIUnitSlotItem m_uiSlotItem = null;

        /// <summary>
        /// Guard so that repeated scene-ready events do not duplicate markers.
        /// </summary>
        private bool m_bInitialzed = false;

        public void Initialize()
        {
            if (m_bInitialzed)
                return;

            m_bInitialzed = true;

            var deck = NHeroManager.GetUserDeck(DECK_TYPE.HERO);
            SetSlots(deck);

            deck = NHeroManager.GetUserDeck(DECK_TYPE.TOWER);
            SetSlots(deck);

            deck = NHeroManager.GetUserDeck(DECK_TYPE.CAPTAIN);
            SetSlots(deck);
        }

        private void SetSlots(UserDeck argDeck)
        {
            if (argDeck == null)
                return;

            var root = m_objRoot != null ? m_objRoot.transform : transform;

            // The marker count equals the length of the members array; for example, length 5 gives
            // indices 0 to 4, and each marker hides itself when beyond the unlocked slot count.
            for (int i = 0, count = argDeck.members.Length; i < count; ++i)
            {
                var slot = Instantiate(m_uiSlotItem, root);
                if (slot == null)
                    continue;

                slot.Initialize(argDeck.type, i);
            }
        }

		private void OnSceneReady()
		{
            Initialize();
		}

        protected override void OnDestroy()
		{
            base.OnDestroy();
            PlayScene.onSceneReady.Delete(OnSceneReady);
		}

        /// <summary>
        /// Subscribed here and removed in OnDestroy.
        /// </summary>
        protected override void Awake()
		{
            base.Awake();
            PlayScene.onSceneReady.Add(OnSceneReady);
		}
	}
}
