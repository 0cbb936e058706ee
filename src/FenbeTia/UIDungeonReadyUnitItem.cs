/*
 * A selectable unit cell in the dungeon ready popup. Initialize shows the icon, the user's level
 * for that unit group and the upgrade level of its card, and shows the lock marker when the user
 * has no such group. Every live cell listens to the static onDeckChanged broadcast and switches
 * its equipped/unequipped objects by whether its id is in the broadcast list. A click passes the
 * id and that equipped flag to the callback given at Initialize.
 */
using System.Collections.Generic;
using UnityEngine;

using ObvaTro;

namespace FenbeTia
{
    public class UIDungeonReadyUnitItem : MonoBehaviour
    {
        /// <summary>
        /// Static and shared by all cells. UIDungeonReady raises it once per deck refresh with the
        /// unit ids of the current tab.
        /// </summary>
        public static EventEx.Type<List<int>> onDeckChanged = new EventEx.Type<List<int>>();

        [SerializeField]
        private UIUnitIcon m_uiUnitIcon;

        [SerializeField]
        private GameObject[] m_objEquipped;
        [SerializeField]
        private GameObject[] m_objUnEquipped;

        [SerializeField]
        private GameObject m_objLocked;

        /////////////////////////////////

        private int m_iUnitID;
        private EventEx.On<int, bool> m_onClick;

        /// <summary>
        /// Stays false until the first non-null deck broadcast reaches this cell.
        /// </summary>
        private bool m_bEquipped;

        public int unitID { get { return m_iUnitID; } }
        public bool isLocked { get { return m_objLocked != null ? m_objLocked.activeSelf : false; } }
        public void Initialize(Unit argUnitData, EventEx.On<int, bool> argOnClick)
        {
            if (argUnitData == null)
            {
                return;
            }

            m_iUnitID = argUnitData.Id;
            m_onClick = argOnClick;

            // A unit without a user unit group shows level 0 and the lock marker.
            int unitLevel = 0;
            bool locked = true;

            var groupData = NHeroManager.GetUserUnitGroup(m_iUnitID);
            if (groupData != null)
            {
                unitLevel = groupData.level;
                locked = false;
            }

            int unitUpgradeLevel = 0;
            if (argUnitData.statusData != null)
            {
                var userUnitCard = NSkillManager.GetUserUnitCards(argUnitData.statusData.CardtID, false);
                if (userUnitCard != null)
                {
                    // Upgrade level stays 0 when the unit has no status data or the user has no
                    // card for it.
                    unitUpgradeLevel = userUnitCard.level;
                }
            }

            if (m_uiUnitIcon != null)
            {
                m_uiUnitIcon.SetIcon(argUnitData.resourceID);
                m_uiUnitIcon.SetLevel(unitLevel);
                m_uiUnitIcon.SetUpgrade(unitUpgradeLevel);
            }

            m_objLocked.SafeSetActive(locked);
        }

        private void SetEquipped(bool argEquipped)
        {
            m_bEquipped = argEquipped;

            m_objEquipped.SetActiveAll(argEquipped);
            m_objUnEquipped.SetActiveAll(!argEquipped);
        }

        public void OnClick()
        {
            if (m_onClick != null)
            {
                m_onClick(m_iUnitID, m_bEquipped);
            }
        }

        /// <summary>
        /// A null list is ignored, so the cell keeps its previous equipped state.
        /// </summary>
        private void OnDeckChanged(List<int> argDeckUnits)
        {
            if(argDeckUnits == null)
            {
                return;
            }
            SetEquipped(argDeckUnits.SafeContains(m_iUnitID));
        }

        private void OnDestroy()
        {
            onDeckChanged.Delete(OnDeckChanged);
        }

        /// <summary>
        /// Subscribing in Awake, which for an active object runs on creation, lets a cell just made
        /// by ListItem receive the broadcast sent right after the list is built.
        /// </summary>
        private void Awake()
        {
            onDeckChanged.Add(OnDeckChanged);
        }
    }

    /// <summary>
    /// Binds the generic child maker to unit cells for UIDungeonReady.
    /// </summary>
    public class UIDungeonReadyUnitItemMaker : ChildMakerBehaviour<UIDungeonReadyUnitItem>
    {
    }
}
