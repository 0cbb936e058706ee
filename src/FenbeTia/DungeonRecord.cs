/*
 * Counts entries into one dungeon and resets the count daily. entryCount reads as zero once a day
 * has passed since the last entry. IncEntryCount adds to that value, stamps the local time and
 * raises onDungeonRecord on every change.
 */
using System;
using ObvaTro;
using static ObvaTro.EventEx;

namespace FenbeTia
{
    [Serializable]
    public class DungeonRecord
    {
        public static Type<DungeonRecord> onDungeonRecord = new Type<DungeonRecord>();

        int m_iDungeonID = 0;

        int m_iEntryCount = 0;
        DateTime m_dateLastEntry = DateTime.MinValue;

        public DungeonRecord(int argDungeonID)
        {
            m_iDungeonID = argDungeonID;
        }

        public int dungeonID
        {
            get { return m_iDungeonID; }
        }

        public int entryCount
        {
            get
            {
                // Reading the property after a day change also writes the reset into
                // m_iEntryCount, not just the returned value.
                if (isDayPassed)
                {
                    m_iEntryCount = 0;
                }
                return m_iEntryCount;
            }
        }

        public bool isDayPassed
        {
            get { return m_dateLastEntry.HasDayPassed(TimeManager.LocalNow); }
        }

        public void IncEntryCount(int argAmount)
        {
            m_iEntryCount = entryCount + argAmount;
            m_dateLastEntry = TimeManager.LocalNow;

            onDungeonRecord.Call(this);
        }
    }
}
