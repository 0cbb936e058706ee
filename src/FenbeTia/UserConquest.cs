/*
 * Serializable record of one conquest's level, which starts at 1 when created. LevelUp raises it
 * by one with no upper bound, then notifies the static onLevelUp event, shared by all conquests,
 * with the instance.
 */
using System;
using ObvaTro;

namespace FenbeTia
{
    [Serializable]
    public class UserConquest
    {
        public static EventEx.Type<UserConquest> onLevelUp = new EventEx.Type<UserConquest>();

        int             m_iConquestID;
        int             m_iLevel;

        public UserConquest(int argConquestID)
        {
            m_iConquestID = argConquestID;
            m_iLevel = 1;
        }

        #region Public Property

        /// <summary>
        /// 정복 저장 아이디
        /// </summary>
        public int conquestID => m_iConquestID;

        /// <summary>
        /// 레벨
        /// </summary>
        public int level => m_iLevel;

        #endregion //Public Property

        #region External Method
        public void LevelUp()
        {
            m_iLevel++;
            onLevelUp.Call(this);
        }
        #endregion //External Methods
    }
}
