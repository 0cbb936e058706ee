/*
 * Holds one row of raid data: display fields, the entry limit, reward arrays, and the IStageData
 * members that describe battle type and enemy spawning. Every property returns a stored field
 * unchanged. The class-wide table is loaded from RaidTable.json the first time the type is used,
 * and rows are looked up by their integer Key.
 */
namespace FenbeTia
{
    public class NRaidData : TableBaseId<int, NRaidData>, IStageData
    {
        int Key;
        string Name = string.Empty;
        int MaxEntryCount;
        string Icon = string.Empty;
        string Desc = string.Empty;
        string[] RewardIcon;
        int[] Treasure_GroupID;
        int[] RewardCount;
        int BattleType;
        int BattleLv;
        int SpawnMaxCount;
        int[] SpawnRepeat_StartArray;
        float SpawnInterval;
        string[] NormalSpawnName;
        string[] BossSpawnName;

        public NRaidData()
        {
        }

        public string name
        {
            get { return Name; }
        }

        public string iconPath
        {
            get { return Icon; }
        }

        public int maxEntryCount
        {
            get { return MaxEntryCount; }
        }

        public string description
        {
            get { return Desc; }
        }

        public string[] rewardIcons
        {
            get { return RewardIcon; }
        }

        public int battleLevel
        {
            get { return BattleLv; }
        }

        /// <summary>
        /// Returned as stored, alongside rewardCount and rewardIcons; any pairing of these arrays
        /// by index relies on the table data keeping them aligned.
        /// </summary>
        public int[] rewardTreasureGroupID
        {
            get { return Treasure_GroupID; }
        }

        public int[] rewardCount
        {
            get { return RewardCount; }
        }

        public STAGE_TYPE type
        {
            // BattleType is cast to STAGE_TYPE as stored, so a raid row can carry any type, unlike
            // Stage, which always reports NORMAL.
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

        /// <summary>
        /// Key is the id that GetTableData uses for lookup.
        /// </summary>
        public override int Id
        {
            get { return Key; }
        }

        public static System.Collections.Generic.IDictionary<int, NRaidData> Table
        {
            get { return s_table; }
        }

        public static NRaidData GetTableData(int argId)
        {
            return GetTableDataInternal(argId);
        }

        static NRaidData()
        {
            LoadTable("tables/RaidTable.json", true);
        }
    }
}
