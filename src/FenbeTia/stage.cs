/*
 * Holds ordinary stage rows and maps any requested stage number onto one that exists. After the
 * table loads, PostProcess records the highest key. GetStage sends numbers above it through the
 * user's stage cycle and then clamps the result to that highest stage.
 */
namespace FenbeTia
{
    public class Stage : TableBaseId<int, Stage>, IStageData
    {
        int Key;
        int SpawnMaxCount;
        int[] SpawnRepeat_StartArray;
        float SpawnInterval;
        string[] NormalSpawnName;
        string[] BossSpawnName;

        public Stage()
        {
        }

        public STAGE_TYPE type
        {
            // Fixed to NORMAL whatever the table holds.
            get { return STAGE_TYPE.NORMAL; }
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

        static int s_iLastStage = 0;

        /// <summary>
        /// With stages 1 to 100, GetStage(150) asks GetStageCycleNo for a number and returns stage
        /// 100 if that number is still above 100; numbers at or below 100 are looked up unchanged.
        /// </summary>
        public static Stage GetStage(int argNo)
        {
            if (argNo > s_iLastStage)
            {
                argNo = NUserSettings.data.GetStageCycleNo(argNo);
                if (argNo > s_iLastStage) argNo = s_iLastStage;
            }

            return GetTableData(argNo);
        }

        static void PostProcess()
        {
            // With an empty table the maximum stays 0, so GetStage would clamp every positive
            // number to 0.
            s_iLastStage = 0;
            using (var enumerator = Table.Keys.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    if (s_iLastStage < enumerator.Current)
                        s_iLastStage = enumerator.Current;
                }
            }
        }

        public override int Id
        {
            get { return Key; }
        }

        public static System.Collections.Generic.IDictionary<int, Stage> Table
        {
            get { return s_table; }
        }

        public static Stage GetTableData(int argId)
        {
            return GetTableDataInternal(argId);
        }

        static Stage()
        {
            LoadTable("tables/StageTable.json", true);
            // Must follow LoadTable because it reads Table's keys.
            PostProcess();
        }
    }
}
