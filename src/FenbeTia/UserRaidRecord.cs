/*
 * Tracks entry and reset counts for one raid on the client. Each count getter zeroes its count
 * when the day has passed since that count's last timestamp, measured against
 * TimeManager.LocalNow. The reset therefore happens lazily on read rather than on a timer.
 * IncEntryCount and IncResetCount update a count and its timestamp, then broadcast the record
 * through onRaidRecord.
 */
using System;
using ObvaTro;

namespace FenbeTia
{
    [Serializable]
    public class UserRaidRecord
    {
        /// <summary>
        /// Static and shared by all records, so listeners check raidID to tell which raid changed.
        /// </summary>
        public static EventEx.Type<UserRaidRecord> onRaidRecord = new EventEx.Type<UserRaidRecord>();
        
        private int m_iRaidID = 0;
        private int m_iEntryCount = 0;
        private int m_iEntryResetCount = 0;
        private DateTime m_dateLastEntry = DateTime.MinValue;
        private DateTime m_dateLastEntryReset = DateTime.MinValue;

        public UserRaidRecord(int argDungeonID)
        {
            m_iRaidID = argDungeonID;
        }

        public int raidID { get { return m_iRaidID; } }
        /// <summary>
        /// Reading this property can change the stored count, because the getter itself clears a
        /// stale value.
        /// </summary>
        public int entryCount
        {
            get
            {
                //	서버는 입장한 날짜만 체크해서 처리한다.
                if (isEntryDayPassed)
                {
                    m_iEntryCount = 0;
                }
                return m_iEntryCount;
            }
        }
        public int resetCount
        {
            get
            {
                //	서버는 입장한 날짜만 체크해서 처리한다.
                if (isResetDayPassed)
                {
                    m_iEntryResetCount = 0;
                }
                return m_iEntryResetCount;
            }
        }
        public DateTime lastEntryTime { get { return m_dateLastEntry; } }
        public DateTime lastResetTime { get { return m_dateLastEntryReset; } }

        public bool isEntryDayPassed
        {
            get
            {
                return m_dateLastEntry.HasDayPassed(TimeManager.LocalNow);
            }
        }
        public bool isResetDayPassed
        {
            get
            {
                return m_dateLastEntryReset.HasDayPassed(TimeManager.LocalNow);
            }
        }
        public void IncEntryCount(int argAmount)
        {
            // Reading entryCount first applies the daily reset, so the first entry of a new day
            // starts from zero. For example, 3 yesterday plus 1 today gives 1.
            m_iEntryCount = this.entryCount + argAmount;
            m_dateLastEntry = TimeManager.LocalNow;

            //	시그널을 호출
            onRaidRecord.Call(this);
        }
        public void IncResetCount()
        {
            //	리셋은 날짜 상관없이 추가
            m_iEntryResetCount++;
            m_dateLastEntryReset = TimeManager.LocalNow;
            // A reset clears the day's entries but leaves the last entry time unchanged.
            m_iEntryCount = 0;

            //	시그널을 호출
            onRaidRecord.Call(this);
        }
    }
}
