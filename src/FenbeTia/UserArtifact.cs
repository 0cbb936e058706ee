/*
 * Holds one artifact's ID and its ownership level, where level 0 means not yet bought. Each
 * LevelUp raises the level by one, announcing the first raise as a purchase and later ones as
 * upgrades.
 */
namespace FenbeTia
{
    using UnityEngine;
    using ObvaTro;
    using static ObvaTro.EventEx;
    using ObvaTro.CloudOnce;

    // 보물.
    [System.Serializable]
    public class UserArtifact
    {
        // 보물 강화 성공.
        public static readonly Type<UserArtifact> onLevelUp = new Type<UserArtifact>();

        // 보물 구입 성공.
        public static readonly Type<UserArtifact> onBuy = new Type<UserArtifact>();

        private int m_iArtifactID;      // 보물 ID
        /// <summary>
        /// Protected so UserUnitCard can raise it with its own LevelUp.
        /// </summary>
        protected int m_iLevel;         // 0 = 미확보(구입 전), 1...n = 확보 상태(강화 레벨).

        // [시작]
        public UserArtifact(int argArtifactID)
        {
            m_iArtifactID = argArtifactID;
            m_iLevel = 0;
        }

        public int artifactID { get { return m_iArtifactID; } }
        public int level { get { return m_iLevel; } }

        // 레벨업실시.
        public void LevelUp()
        {
            m_iLevel++;

            // A level of 1 after the increment means a 0-to-1 purchase, so onBuy fires; levels 2
            // and up fire onLevelUp.
            if (m_iLevel > 1)
            {
                onLevelUp.Call(this);
            }
            else
            {
                onBuy.Call(this);
            }
        }
    }
}
