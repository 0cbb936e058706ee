/*
 * Tracks one owned unit's ID, level and equipment slots, and raises a static event on each change.
 * Level starts at 1 and is only raised by LevelUp. ClassChange replaces the unit ID and reports
 * the previous one. Equipment is a list of unique IDs in which an empty string marks an empty
 * slot.
 */
using System;
using System.Collections.Generic;

using ObvaTro;
using static ObvaTro.EventEx;

namespace FenbeTia
{
    [Serializable]
    public class UserUnit : IUserUnit
    {
        public static Type<UserUnit> onLevelUp;
        public static Type<UserUnit, int> onClassChange;
        public static Type<UserUnit, int, string> onEquipChange;

        private int m_iUnitID;
        private int m_iLevel;
        private List<string> m_lstEquipItems = new List<string>();

        public UserUnit(int argUnitID)
        {
            m_iUnitID = argUnitID;

            m_iLevel = 1;
        }

        public int unitID
        {
            get { return m_iUnitID; }
        }

        public int level
        {
            get { return m_iLevel; }
        }

        public List<string> equipItems
        {
            get { return m_lstEquipItems; }
        }

        /// <summary>
        /// Counts the slots that hold a non-empty ID.
        /// </summary>
        public int equippedItemCount
        {
            get
            {
                int count = 0;
                foreach (string equipUniqueID in equipItems)
                {
                    if (string.IsNullOrEmpty(equipUniqueID)) continue;
                    count++;
                }
                return count;
            }
        }

        public string GetEquipItem(int argIndex)
        {
            return equipItems.SafeGetAt(argIndex);
        }

        public void LevelUp()
        {
            m_iLevel++;
            onLevelUp.Call(this);
        }

        public void ClassChange(int argUnitID)
        {
            int beforeUnitID = m_iUnitID;
            m_iUnitID = argUnitID;
            onClassChange.Call(this, beforeUnitID);
        }

        public bool EquipChange(string argEquipUniqueID, int argIndex)
        {
            if (argIndex < 0) return false;

            // Pads the list with empty slots up to the index. Index 3 on an empty list gives four
            // slots, and the event then reports an empty string as the removed item.
            while(m_lstEquipItems.Count <= argIndex)
            {
                m_lstEquipItems.Add(string.Empty);
            }

            string removedEquipUniqueID = m_lstEquipItems[argIndex];
            m_lstEquipItems[argIndex] = argEquipUniqueID;
            onEquipChange.Call(this, argIndex, removedEquipUniqueID);
            return true;
        }

        /// <summary>
        /// Clears only the first slot holding the ID and reports that slot's index to
        /// onEquipChange. Returns false when no slot matches.
        /// </summary>
        public bool UnequipItem(string argEquipUniqueID)
        {
            for (int i = 0, max = m_lstEquipItems.Count; i < max; i++)
            {
                if (m_lstEquipItems[i] == argEquipUniqueID)
                {
                    string removedEquipUniqueID = m_lstEquipItems[i];
                    m_lstEquipItems[i] = string.Empty;
                    onEquipChange.Call(this, i, removedEquipUniqueID);
                    return true;
                }
            }

            return false;
        }
    }


}
