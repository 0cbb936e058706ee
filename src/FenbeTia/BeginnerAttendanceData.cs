/*
 * Holds beginner attendance reward rows and, when the type is first touched, builds a second
 * dictionary that re-keys a subset of the loaded rows according to a remote config value. The
 * static constructor loads the full table into s_table and reads the config value once. It maps
 * each row's Key through GetConfigKey, overwrites Key with the mapped value and stores the row
 * under it. Table and GetTableData hide the base members and read only that re-keyed dictionary.
 * Each row exposes up to two rewards, either as RewardData by index or as a list of currency
 * amounts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;
using ObvaTro;

namespace FenbeTia
{
    /// <summary>
    /// 초보자 출석 데이터
    /// </summary>
    public class BeginnerAttendanceData : TableBaseId<int, BeginnerAttendanceData>, IAttendanceData
    {
        static Dictionary<int, BeginnerAttendanceData> s_tableConfig;

        static BeginnerAttendanceData()
        {
            s_tableConfig = new Dictionary<int, BeginnerAttendanceData>();
            LoadTable("tables/BeginnerAttendanceTable.json");

            // 초보자 출석 보상 개수를 가지고 있는 앱 수정값 읽어오기
            int iConfigValue = NFirebaseConfig.GetBeginnerAttendRewardType();

            // Rows whose mapped key is 0 or less are left out of s_tableConfig and keep their
            // loaded Key. If two rows map to the same key, the one enumerated later replaces the
            // earlier.
            foreach (var item in s_table)
            {
                BeginnerAttendanceData data = item.Value;

                if (data == null) continue;

                int iConfig = GetConfigKey(data.Id, iConfigValue);
                if (iConfig <= 0) continue;

                // Key is rewritten before the insert, so Id on a selected row returns the mapped
                // key, not the one it was loaded under.
                data.ConfigKey(iConfig);

                s_tableConfig[iConfig] = data;
            }
        }

        #region Table Value
        int     Key;
        string  Name = string.Empty;
        string  Desc = string.Empty;
        float   MarketValue;
        string  Icon = string.Empty;

        int Reward_1_Type;
        int Reward_1_ID;
        int Reward_1_Count;

        int Reward_2_Type;
        int Reward_2_ID;
        int Reward_2_Count;
        #endregion //Table Value

        #region Public Property

        public string name => Name;
        public string description => Desc;
        public float marketValueMultiplier => MarketValue;
        public string iconPath => Icon;
        #endregion //Public Property

        /// <summary>
        /// 있는 보상 외에는 RewardData.empty를 반환한다.
        /// </summary>
        public RewardData GetRewardData(int argIndex)
        {
            if (argIndex == 0)
                return new RewardData((REWARD_TYPE)Reward_1_Type, Reward_1_ID, Reward_1_Count);
            else if (argIndex == 1)
                return new RewardData((REWARD_TYPE)Reward_2_Type, Reward_2_ID, Reward_2_Count);
            else
                return RewardData.empty;
        }

        public List<CurrencyAmount> rewards
        {
            get
            {
                // Returns null, not an empty list, when neither slot holds a type-0 reward with a
                // positive ID and count, so callers must check for null.
                List<CurrencyAmount> list = null;

                if (Reward_1_Type == /* Currency */ 0 && Reward_1_ID > 0 && Reward_1_Count > 0)
                {
                    if (list == null) list = new List<CurrencyAmount>();
                    list.Add(new CurrencyAmount((CURRENCY)Reward_1_ID, Reward_1_Count));
                }
                if (Reward_2_Type == /* Currency */ 0 && Reward_2_ID > 0 && Reward_2_Count > 0)
                {
                    if (list == null) list = new List<CurrencyAmount>();
                    list.Add(new CurrencyAmount((CURRENCY)Reward_2_ID, Reward_2_Count));
                }

                return list;
            }
        }

        #region Abstract Method Interface
        public override int Id => Key;
        #endregion //Abstract Method Interface

        #region Table

        new public static IDictionary<int, BeginnerAttendanceData> Table => s_tableConfig;

        new public static BeginnerAttendanceData GetTableData(int argId)
        {
            s_tableConfig.TryGetValue(argId, out var data);
            return data;
        }

        /// <summary>
        /// With a positive config value N, only keys from N to 2N-1 pass the quotient test, and the
        /// remainder becomes the new key. For N=5, key 7 gives 7/5=1 and returns 2; key 5 returns 0
        /// and is dropped; key 10 gives a quotient of 2 and returns 0. With N of 0 or less, keys
        /// below 10 are kept unchanged.
        /// </summary>
        static int GetConfigKey(int argTableKey, int argConfigValue)
        {
            if (argConfigValue > 0)
            {
                if (argTableKey / argConfigValue != 1)
                    return 0;

                return argTableKey % argConfigValue;
            }
            else
            {
                if (argTableKey >= 10)
                    return 0;

                return argTableKey;
            }
        }

        void ConfigKey(int argKey)
        {
            this.Key = argKey;
        }
        #endregion //Table
    }
}
