/*
 * Holds rows of the storage table, loaded from "tables/StorageTable.json" and keyed by Key. The
 * static helpers treat that key as a storage level. A row gives a level-up price and a maximum
 * capacity for gold and for upgrade stones. Any other currency gets 0. Rows whose gold capacity is
 * zero or less count as absent: GetTableData returns null for them and GetMaxLevel skips them.
 */
using System.Collections.Generic;
using ObvaTro;

namespace FenbeTia
{
	public class NStorageData : TableBaseId<int, NStorageData>
	{
		private int			Key;
		private double		Gold_Storage_LvupGold;
		private double		Gold_Storage_MaxValue;
		private double		UpgradeStone_Storage_LvupGold;
		private double		UpgradeStone_Storage_MaxValue;

		/// <summary>
		/// A static constructor runs before the type is first used, so s_table is filled before any
		/// lookup or before Table is enumerated.
		/// </summary>
		static NStorageData ( )
		{
			LoadTable ( "tables/StorageTable.json", true );
		}

		public double GetLevelUpPrice(CURRENCY argType)
		{
			switch (argType)
			{
				case CURRENCY.GOLD:
					return Gold_Storage_LvupGold;
				case CURRENCY.ITEM_UPGRADE_STONE:
					return UpgradeStone_Storage_LvupGold;
			}

			return 0;
		}

		public double GetMaxStorage(CURRENCY argType)
		{
			switch (argType)
			{
				case CURRENCY.GOLD:
					return Gold_Storage_MaxValue;
				case CURRENCY.ITEM_UPGRADE_STONE:
					return UpgradeStone_Storage_MaxValue;
			}

			return 0;
		}

		public override int Id { get { return Key; } }

		public static IDictionary<int, NStorageData> Table { get { return s_table; } }

		public static NStorageData GetTableData ( int argId )
		{
			NStorageData data = GetTableDataInternal ( argId );

			// A row that exists but has no positive gold capacity is hidden here, so the static
			// GetLevelUpPrice and GetMaxStorage return 0 for that level.
			if ( data != null && data.Gold_Storage_MaxValue <= 0 )
			{
				return null;
			}

			return data;
		}

		public static double GetLevelUpPrice(CURRENCY argType, int argLevel)
		{
			var data = GetTableData(argLevel );
			if(data == null)
				return 0;
			return data.GetLevelUpPrice(argType);
		}

		public static double GetMaxStorage(CURRENCY argType, int argLevel)
		{
			var data = GetTableData(argLevel );
			if(data == null)
				return 0;
			return data.GetMaxStorage(argType);
		}

		/// <summary>
		/// Walks Table in its enumeration order and remembers each valid row's Id. It stops at the
		/// first row whose capacity for argType reaches argCapacity. If no row reaches it, the last
		/// valid row wins; with no valid rows the result is 0. Example, with ids enumerated 1, 2, 3
		/// and capacities 100, 200, 300: argCapacity 150 stops at id 2, and 500 returns 3.
		/// </summary>
		public static int GetMaxLevel(CURRENCY argType, double argCapacity)
		{
			int iMaxLevel = 0;

			foreach ( var pair in Table )
			{
				if ( pair.Value == null || pair.Value.Gold_Storage_MaxValue <= 0 )
					continue;

				iMaxLevel = pair.Value.Id;

				double fStorage = pair.Value.GetMaxStorage(argType);

				if ( fStorage >= argCapacity )
					break;
			}

			return iMaxLevel;
		}
	}
}
