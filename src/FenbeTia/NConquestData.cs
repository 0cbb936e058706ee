/*
 * Holds one row of conquest data, exposing its fields through read-only properties and the
 * IStageData members that describe battle type and enemy spawning. Per-level upgrade costs in gold
 * and gems, and the reward amount, are each computed by passing the level with a base and an add
 * value to LevelStat.GetLevelStat. Rows are grouped by theme on demand. Each theme's result is
 * cached in a static dictionary, so IsExistTheme and GetThemeConquests share one lookup.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace FenbeTia
{
    public class NConquestData : TableBaseId<int, NConquestData>, IStageData
    {
        int Key;
        int Theme;
        string Name = string.Empty;
        string FlagIcon = string.Empty;
        float UIPos_x;
        float UIPos_y;
        int MaxLv;
        float LvupPrice_base;
        float LvupPrice_add;
        float LvupGem_base;
        float LvupGem_add;
        int RewardPrice_Type;
        float RewardPrice_base;
        float RewardPrice_add;
        int BattleType;
        int BattleLv;
        int EnemyArcherID;
        int EnemyArcherCount;
        float EnemyArcherPosX;
        int SpawnMaxCount;
        int[] SpawnRepeat_StartArray;
        float SpawnInterval;
        string[] NormalSpawnName;
        string[] BossSpawnName;

        public NConquestData()
        {
        }

        public string name
        {
            get { return Name; }
        }

        public int themeID
        {
            get { return Theme; }
        }

        public string iconPath
        {
            get { return FlagIcon; }
        }

        public Vector2 iconPosition
        {
            get { return new Vector2(UIPos_x, UIPos_y); }
        }

        public CURRENCY rewardType
        {
            get { return (CURRENCY)RewardPrice_Type; }
        }

        public int maxUpgrade
        {
            get { return MaxLv; }
        }

        public int battleLevel
        {
            get { return BattleLv; }
        }

        public int enemyArcherID
        {
            get { return EnemyArcherID; }
        }

        public int enemyArcherCount
        {
            get { return EnemyArcherCount; }
        }

        public float enemyArcherPosX
        {
            get { return EnemyArcherPosX; }
        }

        public double GetUpgradeGold(int argLevel)
        {
            return LevelStat.GetLevelStat(argLevel, LvupPrice_base, LvupPrice_add);
        }

        public double GetUpgradeGem(int argLevel)
        {
            return LevelStat.GetLevelStat(argLevel, LvupGem_base, LvupGem_add);
        }

        public CurrencyAmount GetReward(int argLevel)
        {
            // Pairs the row's reward currency, cast from its stored integer, with the level-scaled
            // amount from GetRewardAmount.
            return new CurrencyAmount((CURRENCY)RewardPrice_Type, GetRewardAmount(argLevel));
        }

        public double GetRewardAmount(int argLevel)
        {
            return LevelStat.GetLevelStat(argLevel, RewardPrice_base, RewardPrice_add);
        }

        public STAGE_TYPE type
        {
            get { return (STAGE_TYPE)BattleType; }
        }

        public int spawnMaxCount
        {
            get { return SpawnMaxCount; }
        }

        public int[] spawnRepeat_StartArray
        {
            get { return SpawnRepeat_StartArray; }
        }

        public float spawnInterval
        {
            get { return SpawnInterval; }
        }

        public string[] spawnNames
        {
            get { return NormalSpawnName; }
        }

        public string[] spawnBossNames
        {
            get { return BossSpawnName; }
        }

        // 테마별 알맞는 정복 테이블을 읽어온다.
        private static Dictionary<int, IEnumerable<NConquestData>> s_dicThemeConquests = new Dictionary<int, IEnumerable<NConquestData>>();

        public static IEnumerable<NConquestData> GetThemeConquests(int argThemeID)
        {
            IEnumerable<NConquestData> IE = null;
            // A missing key triggers the scan. A cached null also counts as found, so a theme with
            // no rows is scanned once and afterwards returns null straight from the cache.
            if (!s_dicThemeConquests.TryGetValue(argThemeID, out IE))
            {
                // Where is deferred, so the cached sequence is a query over Table.Values that runs
                // again each time it is enumerated.
                IE = Table.Values.Where(x => x.themeID == argThemeID);
                // An empty match is stored as null, which IsExistTheme treats as absent: theme 7
                // with no rows yields null, and IsExistTheme(7) returns false.
                if (IE.Count() <= 0) IE = null;
                s_dicThemeConquests[argThemeID] = IE;
            }

            return IE;
        }

        public static bool IsExistTheme(int argThemeID)
        {
            return !(GetThemeConquests(argThemeID) == null);
        }

        public override int Id
        {
            get { return Key; }
        }

        public static IDictionary<int, NConquestData> Table
        {
            get { return s_table; }
        }

        public static NConquestData GetTableData(int argId)
        {
            return GetTableDataInternal(argId);
        }

        /// <summary>
        /// Runs once, before the first use of any static member or instance, so the table load
        /// happens before GetThemeConquests can scan Table.
        /// </summary>
        static NConquestData()
        {
            LoadTable("tables/ConquestTable.json", true);
        }
    }
}
