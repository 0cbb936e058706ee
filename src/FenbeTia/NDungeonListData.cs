/*
 * Row type for the dungeon list table, loaded once from tables/DungeonListTable.json by the static
 * constructor and keyed through Id by DungeonStageGroup. Each row holds the dungeon's text and
 * icon, its key cost and the weekdays it opens. For each deck type, it also holds how many units
 * may enter and which unit groups are allowed.
 */
using System;
using System.Collections.Generic;
using ObvaTro;
using static ObvaTro.EventEx;
using ObvaTro.CloudOnce;
using ObvaTro.ObservableType;

namespace FenbeTia
{
    public class NDungeonListData : TableBaseId<Int32, NDungeonListData>
    {
        static NDungeonListData()
        {
            LoadTable("tables/DungeonListTable.json", true);
        }

        string Name = string.Empty;
        string Desc = string.Empty;

        string RewardIcon_1 = string.Empty;
        
        public string dungeonName { get { return Name; } }        
        public string description { get { return Desc; } }
        public string iconPath { get { return RewardIcon_1; } }

        int DungeonStageGroup;

        int UseKey;

        int[] OpenDay;

        int EntryHeroCount;
        int[] EntryHeroGroupID;

        int EntryCaptainCount;
        int[] EntryCaptainGroupID;

        int EntryTowerCount;
        int[] EntryTowerGroupID;

        public NDungeonListData()
        {
        }

        public int[] openDays
        {
            get { return OpenDay; }
        }

        public int entryKey
        {
            get { return UseKey; }
        }

        public bool IsOpenDay(DayOfWeek argDay)
        {
            // DayOfWeek numbers Sunday as 0, so it is mapped to 7, giving a scale from Monday 1 to
            // Sunday 7. Example: an OpenDay of {6, 7} opens on Saturday and Sunday.
            int dow = argDay == 0 ? 7 : (int)argDay;
            return openDays.SafeContains(dow);
        }

        public int GetUnitCount(DECK_TYPE argDeckType)
        {
            switch (argDeckType)
            {
                case DECK_TYPE.HERO:
                    return EntryHeroCount;

                case DECK_TYPE.CAPTAIN:
                    return EntryCaptainCount;

                case DECK_TYPE.TOWER:
                    return EntryTowerCount;
            }

            // Deck types other than hero, captain and tower allow zero units.
            return 0;
        }

        public int[] GetAvailableUnits(DECK_TYPE argDeckType)
        {
            switch (argDeckType)
            {
                case DECK_TYPE.HERO:
                    return EntryHeroGroupID;

                case DECK_TYPE.CAPTAIN:
                    return EntryCaptainGroupID;

                case DECK_TYPE.TOWER:
                    return EntryTowerGroupID;
            }

            // Other deck types get null. ReqDeployUnit treats a null list as no group restriction.
            return null;
        }

		public override Int32 Id { get { return DungeonStageGroup; } }

		public static IDictionary<Int32, NDungeonListData> Table { get { return s_table; } }
		public static NDungeonListData GetTableData(int argId) { return GetTableDataInternal(argId); }
    }
}
