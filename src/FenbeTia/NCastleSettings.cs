/*
 * Editor-created settings asset holding level thresholds that unlock hero, tower, captain and
 * artifact slots and skill and artifact tabs, plus stage thresholds for other features and mana
 * values. Every threshold array is read by the same three helpers: GetOpenCount counts unlocked
 * entries for a level, GetOpenLevel gives the level needed for a given count, and GetNextSlotLevel
 * finds the next threshold above a level. The instance is loaded on first access to data.
 */
using UnityEngine;

namespace FenbeTia
{
    [CreateAssetMenu(fileName = "CastleSettings", menuName = "FenbeTia/CastleSettings")]
    public class NCastleSettings : ObvaTro.TemplateSettings<NCastleSettings>
    {
        [SerializeField] LevelStat m_mana;
        /// <summary>
        /// Each array lists one threshold per slot or tab. The entries must be in ascending order,
        /// because the helpers stop at the first entry above the level.
        /// </summary>
        [SerializeField] int[] m_unitOpenLevel = new int[0]; // 레벨이 이 값 이상이면 Open
        [SerializeField] int[] m_towerOpenLevel = new int[0];
        [SerializeField] int[] m_captainOpenLevel = new int[0];
        [SerializeField] int[] m_userSkillOpenLevel = new int[0];
        [SerializeField] int[] m_userArtifactOpenLevel = new int[0];
        [SerializeField] int[] m_artifactSlotOpenLevel = new int[0];


        [SerializeField] int m_iSkillOpenUserLevel = 5;
        [SerializeField] int m_iArtifactOpenStage = 3;
        [SerializeField] int m_iConquestOpenStage = 3;
        [SerializeField] int m_iInventoryOpenStage = 3;
        [SerializeField] int m_iGuildOpenStage = 3;
        [SerializeField] int m_iGuildCreateStage = 3;
        [SerializeField] int m_iRaidOpenStage = 3;
        [SerializeField] int m_iDungeonOpenStage = 3;
        [SerializeField] float m_fManaRegenPerSec = 1.0f;

        #region Public Property

        public int skillOpenLevel => m_iSkillOpenUserLevel;
        public int artifactOpenStage => m_iArtifactOpenStage;

        public int conquestOpenStage => m_iConquestOpenStage;
        public int inventoryOpenStage => m_iInventoryOpenStage;
        public int guildOpenStage => m_iGuildOpenStage;
        public int guildCreateStage => m_iGuildCreateStage;
        public int raidOpenStage => m_iRaidOpenStage;
        public int dungeonOpenStage => m_iDungeonOpenStage;

        public LevelStat statMana => m_mana;
        public float manaRegenPerSec => m_fManaRegenPerSec;
        #endregion //Public Property

        #region Current Open Count

        public int GetHeroSlotCount(int argCastleLevel) => GetOpenCount(m_unitOpenLevel, argCastleLevel);
        public int GetTowerSlotCount(int argCastleLevel) => GetOpenCount(m_towerOpenLevel, argCastleLevel);
        public int GetCaptainSlotCount(int argCastleLevel) => GetOpenCount(m_captainOpenLevel, argCastleLevel);
        public int GetArtifactSlotCount(int argCastleLevel) => GetOpenCount(m_artifactSlotOpenLevel, argCastleLevel);

        // 스킬탭 개방 숫자
        public int GetUserSkillOpenTab(int argUserLevel) => GetOpenCount(m_userSkillOpenLevel, argUserLevel);
        // 스킬탭 개방 레벨
        public int GetUserSkillOpenLevel(int argTabNo) => GetOpenLevel(m_userSkillOpenLevel, argTabNo);

        // 유물탭 개방 숫자
        public int GetUserArtifactOpenTab(int argUserLevel) => GetOpenCount(m_userArtifactOpenLevel, argUserLevel);
        // 유물탭 개방 레벨
        public int GetUserArtifactOpenLevel(int argTabNo) => GetOpenLevel(m_userArtifactOpenLevel, argTabNo);

        static int GetOpenCount(int[] argOpenLevel, int argLevel)
        {
            // A null or empty array returns int.MaxValue, so every slot counts as open. Otherwise
            // the loop counts leading entries not above the level: for [1,5,10] and level 6, 1 and
            // 5 pass and 10 stops the loop, giving 2.
            if (argOpenLevel == null || argOpenLevel.Length < 1) return int.MaxValue;

            int iCount = 0;

            for (int i = 0, n = argOpenLevel.Length; i < n; ++i)
            {
                if (argOpenLevel[i] > argLevel)
                {
                    break;
                }
                iCount++;
            }

            return iCount;
        }

        static int GetOpenLevel(int[] argOpenLevel, int argOpenCount)
        {
            if (argOpenLevel == null || argOpenLevel.Length < 1) return 0;

            // The count is clamped to the array length and turned into an index: for [1,5,10], a
            // count of 2 returns 5 and a count of 7 returns 10. The count must be at least 1,
            // because 0 gives index -1 and throws IndexOutOfRangeException. An empty or null array
            // returns 0.
            int iNeedIndex = Mathf.Min(argOpenCount, argOpenLevel.Length) - 1;
            return argOpenLevel[iNeedIndex];
        }

        /// <summary>
        /// 오픈에 필요한 유저 레벨
        /// </summary>
        public int GetHeroOpenLevel(int argSlotCount) => GetOpenLevel(m_unitOpenLevel, argSlotCount);
        #endregion //Current Open Count

        #region Next Open

        /// <summary>
        /// 레벨에 따른 다음 슬롯 오픈 까지의 필요 레벨
        /// 값이 없으면 일단 0으로 리턴(마지막 성 레벨까지 슬롯이 모두 오픈됨)
        /// </summary>
        public int GetNextHeroSlotLevel(int argCastleLevel) => GetNextSlotLevel(m_unitOpenLevel, argCastleLevel);
        public int GetNextTowerSlotLevel(int argCastleLevel) => GetNextSlotLevel(m_towerOpenLevel, argCastleLevel);

        public int GetTowerOpenLevel(int argSlotCount) => GetOpenLevel(m_towerOpenLevel, argSlotCount);

        public int GetNextCaptainSlotLevel(int argCastleLevel) => GetNextSlotLevel(m_captainOpenLevel, argCastleLevel);
        public int GetCaptainOpenLevel(int argSlotCount) => GetOpenLevel(m_captainOpenLevel, argSlotCount);

        static int GetNextSlotLevel(int[] argOpenLevel, int argLevel)
        {
            // Returns the first threshold strictly above the level, or 0 when there is none. For
            // [1,5,10], level 6 gives 10 and level 10 gives 0, meaning every slot is already open.
            if (argOpenLevel == null) return 0;

            for (int i = 0, n = argOpenLevel.Length; i < n; ++i)
            {
                if (argOpenLevel[i] > argLevel) return argOpenLevel[i];
            }

            return 0;
        }
        #endregion //Next Open

        public static NCastleSettings data
        {
            get
            {
                // Loaded from the CastleSettings asset into the inherited s_settings the first
                // time data is read.
                if (s_settings == null) LoadSettings("CastleSettings");
                return s_settings;
            }
        }
    }
}
