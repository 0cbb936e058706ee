/*
 * Table rows for units and their status data, loaded from JSON by static constructors, with
 * lookups built on top. Unit holds per-unit fields and derives a class tree: each row's PrevUnitID
 * names the unit it comes from, which gives depth, root class, ancestry checks and per-group
 * trees. A static index from group id to unit ids is built once after the table loads. UnitStatus
 * rows share ids with Unit rows and supply base stats, per-level stats, prices and the level cap,
 * which Unit fetches lazily through statusData.
 */
namespace FenbeTia
{
	using System.Collections.Generic;
	using Newtonsoft.Json;

	public class Unit : TableBaseId<int, Unit>
	{
		#region Public member variables
		public string				Name;

		public UnitRaceType			UnitRaceType;

		public UnitObjectType		UnitObjectType;

		public UnitObjectTypeFlag[] AttackableTypes;

		public UnitFunctionTypeFlag[] FunctionTypes;

		public UnitCounterTypeFlag[] CounterTypes;

		public string				Path;

		public string				DeathSound;

		public string				DeathVoice;

		public int					CombatPower;

		public int					Exp;

		public bool					IsIgnoreWayCollider;

		public int					GainedManaByDespawn;

		public float					Height;

		public float					Radius;

		public float					Scale;

		public float					Weight;

		private int					ResourceId;

		private float				ClassIcon_PosX;

		private int					Group;

		/// <summary>
		/// Id of the predecessor unit in the class tree. A value of 0 or less marks a root.
		/// </summary>
		private int					PrevUnitID;

		private int					ClassLevel;

		private int					ClassPriceType;

		private double				ClassPrice;

		private byte				Equip1_Type;

		private byte				Equip2_Type;

		private int					OpenWave;
		#endregion

		UnitFunctionTypeFlag? _functionTypeFlag;

		[JsonIgnore]
		public UnitFunctionTypeFlag FunctionTypeFlag
		{
			get
			{
				// Built once by OR-ing every entry of FunctionTypes. A null array leaves the flag
				// at None.
				if (_functionTypeFlag == null)
				{
					// creating typeFlag
					_functionTypeFlag	= UnitFunctionTypeFlag.None;
					if (FunctionTypes != null)
					{
						foreach (var item in FunctionTypes)
						{
							_functionTypeFlag	|= item;

						}
					}
				}
				
				return (UnitFunctionTypeFlag)_functionTypeFlag;
			}
		}

		/// <summary>
		/// These status properties return null or an empty amount when no UnitStatus row shares
		/// this unit's id.
		/// </summary>
		public Dictionary<StatusType, float> Status {
			get {
				return statusData != null ? statusData.Status : null;
			}
		}

		public Dictionary<StatusType, float> StatusPerLevel {
			get {
				return statusData != null ? statusData.StatusPerLevel : null;
			}
		}

		public FenbeTia.CurrencyAmount buyPrice
		{
			get {
				return statusData != null ? statusData.buyPrice : FenbeTia.CurrencyAmount.empty;
			}
		}

		public FenbeTia.CurrencyAmount GetLevelUpPrice(int argLevel)
		{
			return statusData != null ? statusData.GetLevelUpPrice(argLevel) : FenbeTia.CurrencyAmount.empty;
		}

		public bool IsMaxLevel(int argLevel)
		{
			if (statusData == null)
				return false;

			// A MaxLvChar of 0 or less means no cap, so the result is always false. With MaxLvChar
			// 10, level 10 returns true and level 9 returns false.
			return statusData.MaxLvChar > 0 && statusData.MaxLvChar <= argLevel;
		}

		#region 외부쓰지말것
		public NArtifact passiveArtifact
		{
			get {
				if(statusData == null)
					return null;

				return NArtifact.GetTableData (statusData.ArtifactID);
			}
		}
		#endregion

		public static new IDictionary<int, Unit> Table { get { return TableBaseId<int, Unit>.s_table; }}

		public static Unit GetTableData(int argId)
		{
			return GetTableDataInternal (argId);
		}


		[JsonIgnore]
		static Dictionary<int, List<int>> s_dicGroupList = new Dictionary<int, List<int>>();

		/// <summary>
		/// Loads the table first, because building the group index iterates Unit.Table.
		/// </summary>
		static Unit() 
		{
			// Load Table data
			LoadTable("tables/UnitTable.json");

			// groupID 별로 리스트 구성
			var iter = Unit.Table.Values.GetEnumerator();
			while (iter.MoveNext())
			{
				if (iter.Current == null)
					continue;

				List<int> unitList = null;
				// Each group gets its own list on first sight, and ids are appended in table
				// enumeration order.
				s_dicGroupList.TryGetValue(iter.Current.groupID, out unitList);
				if(null == unitList)
				{
					unitList = new List<int>();
					s_dicGroupList[iter.Current.groupID] = unitList;
				}

				unitList.Add(iter.Current.Id);
			}


			List<UnitObjectTypeFlag>		attackableTypeFlags		= new List<UnitObjectTypeFlag>();
			List<UnitFunctionTypeFlag>		functionTypeFlags		= new List<UnitFunctionTypeFlag>();
			List<UnitCounterTypeFlag>		counterTypeFlags		= new List<UnitCounterTypeFlag>();

			List<FenbeTia.StatusType>	addedStatusTypes		= new List<StatusType>();
		}

		/// <summary>
		/// Returns null for a group with no units, not an empty list.
		/// </summary>
		public static List<int> GetUnitsInGroup(int argGroupID)
		{
			List<int> unitList = null;
			s_dicGroupList.TryGetValue(argGroupID, out unitList);
			return unitList;
		}

		#region 
		public int resourceID
		{
			get
			{
				// Falls back to the unit's own Id when no separate resource id is set.
				return ResourceId > 0 ? ResourceId : Id; 
			}
		}
		#endregion

		#region 
		public float classIconPosX
		{
			get
			{
				return ClassIcon_PosX; 
			}
		}
		#endregion

		#region 
		public int groupID
		{
			get
			{
				return Group; 
			}
		}
		#endregion

		#region 
		public int preUnitID
		{
			get
			{
				return PrevUnitID; 
			}
		}
		#endregion

		#region 
		public int classLevel
		{
			get
			{
				return ClassLevel; 
			}
		}
		#endregion

		#region 
		public FenbeTia.CurrencyAmount classPrice
		{
			get
			{
				return new FenbeTia.CurrencyAmount((CURRENCY)ClassPriceType, ClassPrice); 
			}
		}
		#endregion

		#region 
		public int openWave
		{
			get
			{
				return OpenWave; 
			}
		}
		#endregion

		/// <summary>
		/// Only indexes 0 and 1 map to slots. Any other index gives NONE.
		/// </summary>
		public EQUIP_TYPE GetEquipType( int iIndex )
        {
			if( iIndex == 0 )
				return (EQUIP_TYPE)Equip1_Type;
			else if( iIndex == 1 )
				return (EQUIP_TYPE)Equip2_Type;

			return EQUIP_TYPE.NONE;
		}

		public int GetEquipIndex( EQUIP_TYPE argEquipType )
		{
			// When both slots hold the same type, slot 0 wins. A type in neither slot gives -1.
			if( (int)argEquipType == Equip1_Type )
				return 0;
			else if( (int)argEquipType == Equip2_Type )
				return 1;

			return -1;
		}

		[Newtonsoft.Json.JsonIgnore]
		UnitStatus m_statusData = null;

		[Newtonsoft.Json.JsonIgnore]
		public UnitStatus statusData
		{
			get {
				// Looked up once by this unit's Id and then reused. A null result is looked up
				// again on the next access.
				if(m_statusData == null)
				{
					m_statusData = UnitStatus.GetTableData (Id); // table 에서 id가 통일 되어있음.
				}

				return m_statusData;
			}
		}

		/// <summary>
		/// Groups the ids in one group by class-tree depth, for example {0: [roots], 1: [first
		/// upgrades], …}.
		/// </summary>
		public static Dictionary<int, List<int>> GetClassTree(int argGroupID)
		{
			var dicResult = new Dictionary<int, List<int>>(); 

			// 차수별로 데이타 구성
			var iter = Unit.Table.Values.GetEnumerator();
			while (iter.MoveNext())
			{
				if (iter.Current == null || iter.Current.groupID != argGroupID)
					continue;

				var iClassTreeDepth = iter.Current.GetClassTreeDepth();

				List<int> unitList = null;
				dicResult.TryGetValue(iClassTreeDepth, out unitList);
				if (null == unitList)
				{
					unitList = new List<int>();
					dicResult[iClassTreeDepth] = unitList;
				}

				if (null != unitList)
				{
					unitList.Add(iter.Current.Id);
				}
			}

			return dicResult;
		}

		/// <summary>
		/// For example, with C → B → A and A as the root, depth of C calls Recursive(B, 1), which
		/// calls Recursive(A, 2), which returns 2. A predecessor id missing from the table stops
		/// the count at the current depth.
		/// </summary>
		public static int RecursiveClassTreeDepth(int argUnitID, int  iDepth)
		{
			var pUnit = Unit.GetTableData(argUnitID);
			if( null != pUnit && 0 < pUnit.preUnitID )
				return RecursiveClassTreeDepth(pUnit.preUnitID, iDepth += 1);

			return iDepth;
		}

		public static bool IsExistClass(int argGroupID)
		{
			var iter = Unit.Table.Values.GetEnumerator();
			while (iter.MoveNext())
			{
				if (iter.Current == null || iter.Current.groupID != argGroupID)
					continue;

				// A group counts as having classes as soon as any member has a predecessor.
				if( 0 < iter.Current.preUnitID ) // preUnit이 있으면...
					return true;
			}

			return false;
		}
		public bool isExistClass
		{
			get
			{
				return IsExistClass( groupID );
			}
		}


		/// <summary>
		/// Follows predecessor links up to the root and returns the unit itself when it has no
		/// predecessor or its predecessor is missing from the table.
		/// </summary>
		public Unit baseClass
		{
			get
			{
				if (0 < this.preUnitID)
				{
					var pUnit = Unit.GetTableData(this.preUnitID);
					if (null != pUnit)
						return pUnit.baseClass;
				}

				return this;
			}
		}

		/// <summary>
		/// True when this unit or any ancestor reached through preUnitID has the given id. The walk
		/// ends once a lookup returns null.
		/// </summary>
		public bool IsParentClass(int argClassID)
		{
			if (this.Id == argClassID) // 찾앗으면....
				return true;
			else
			{
				var pUnit = Unit.GetTableData(this.preUnitID);
				if (null != pUnit)
					return pUnit.IsParentClass(argClassID); // recursive
			}

			return false;
		}
	}

	/// <summary>
	/// Per-unit stats and pricing row, keyed by the same id as the matching Unit row.
	/// </summary>
	public class UnitStatus : TableBaseId<int, UnitStatus>
	{
		public int BuyPriceType;

		public int BuyPrice;

		public int LvupPriceType;

		public float LvupPrice_base;

		public float LvupPrice_add;

		public float LvupPrice_add2;

		public float LvupPrice_addInterval;

		public float LvupPrice_addMax;

		public int MaxLvChar;

		public int ArtifactID;

		public int CardtID;

		public float dropGoldMult;

		public float rewardExpMult;

		public Dictionary<FenbeTia.StatusType, float> Status;

		public Dictionary<FenbeTia.StatusType, float> StatusPerLevel;

		public NArtifact unitCard
		{
			get {
				return NArtifact.GetTableData (this.CardtID);
			}
		}

		private float BodyAttackRate; 

		#region 
		public float bodyAttackRate
		{
			get
			{
				return BodyAttackRate; 
			}
		}
		#endregion

		#region
		public FenbeTia.CurrencyAmount buyPrice
		{
			get
			{
				return new FenbeTia.CurrencyAmount((CURRENCY)BuyPriceType, BuyPrice); 
			}
		}
		#endregion

		#region
		public CurrencyAmount GetLevelUpPrice(int argLevel) 
		{ 
			// Passes all the level-up price columns to UpgradePrice and wraps the result with the
			// configured currency type.
			var price = UpgradePrice.GetPrice(argLevel
						, LvupPrice_base
						, LvupPrice_add
						, LvupPrice_add2
						, LvupPrice_addInterval
						, LvupPrice_addMax
						);
			return new CurrencyAmount((CURRENCY)LvupPriceType, price);
		}
		#endregion


		#region 레벨에 따른 능력치 레벨 능력치 = 기본능력치 + (층당 능력치 * (현재 레벨-1))
		/// <summary>
		/// Requires both dictionaries to be present, and missing types read as 0. Unlike
		/// UpdateUnitBase, the rate scales only the per-level part. For example, base 100,
		/// per-level 10, level 3 and rate 0.5 give 100 + 20 * 2 = 140.
		/// </summary>
		public float GetLevelStatus(FenbeTia.StatusType argType, int argLevel, float argLevelRateValue = 0.0f)
		{
			var statusBase = 0f;
			this.Status.TryGetValue(argType, out statusBase);

			var statusPerLevel = 0f;
			this.StatusPerLevel.TryGetValue(argType, out statusPerLevel);
			statusPerLevel *= (argLevel - 1);

			var levelRate	= 1 + (argLevelRateValue * (argLevel - 1));
			var value		= statusBase + (statusPerLevel * levelRate);

			return value;
		}
		#endregion

		public static new IDictionary<int, UnitStatus> Table { get { return TableBaseId<int, UnitStatus>.s_table; } }

		public static UnitStatus GetTableData(int argId)
		{
			return UnitStatus.GetTableDataInternal (argId);
		}

		static UnitStatus() 
		{
			// Load Table data
			LoadTable("tables/UnitTable_Status.json");
		}
	}
}
