/*
 * Row type for dungeon stages, which the static constructor loads from
 * tables/DungeonStageTable.json; each row exposes spawn settings and two reward slots. Stages that
 * share a Group value form a ladder in list order, and prevDungeonID and nextDungeonID walk that
 * ladder by comparing battle levels. GetGroupList builds each group's list on first request and
 * caches it in s_dicDugeonGroups, so both neighbour lookups reuse the same list.
 */
namespace FenbeTia
{
	using System;
	using System.Collections.Generic;
	using Newtonsoft.Json;
	using ObvaTro;

	//-- 던전, 친구 친구던전
	public class NDungeonStageData : TableBaseId<int, NDungeonStageData>, IStageData
	{
		//-----------------------------------------------
		// 테이블 데이터
		//-----------------------------------------------
		private int	Key;
		private	int	Group;
		private int BattleType;
		private int BattleLv;
		private int SpawnMaxCount;
		/// <summary>
		/// The array properties below return these arrays themselves, so changes made through them
		/// alter the table row.
		/// </summary>
		private int[]	SpawnRepeat_StartArray;
		private float	SpawnInterval;
		private string[]	NormalSpawnName;
		private string[]	BossSpawnName;

		private	int	Reward_Type_1;	// 지급할 Type
		private	int	Reward_ID_1;	// 지급할 ID
		private	int	Reward_Count_1;	// 지급할 수량

		private	int	Reward_Type_2;	// 지급할 Type
		private	int	Reward_ID_2;	// 지급할 ID
		private	int	Reward_Count_2;	// 지급할 수량

		//-----------------------------------------------
		// Interface
		//-----------------------------------------------
		public int groupID
		{
			get { return Group; }
		}
		
		public STAGE_TYPE type
		{
			get { return (STAGE_TYPE)BattleType; }
		}

		public int battleLevel
		{
			get { return BattleLv; }
		}
		
		public int spawnMaxCount
		{
			get { return SpawnMaxCount; }
		}
		
		public int[] spawnRepeat_StartArray
		{
			get{ return SpawnRepeat_StartArray; }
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
		/// Slot 0 and 1 map to the two reward column sets, with the type cast to REWARD_TYPE; other
		/// indexes return RewardData.empty.
		/// </summary>
		public RewardData GetRewardData( int argIndex )
		{
			if( argIndex == 0 )
			{
				return new RewardData( (REWARD_TYPE)Reward_Type_1, (int)Reward_ID_1, (int)Reward_Count_1 );
			}
			else if( argIndex == 1 )
			{
				return new RewardData( (REWARD_TYPE)Reward_Type_2, (int)Reward_ID_2, (int)Reward_Count_2 );
			}

			return RewardData.empty;
		}


		//---------------------------------------------
		// 해당 던전 테이블의 이전 아이디 리턴하기 (단계별로 이동하기 위해서)
		// 최초가 0일때 
		//---------------------------------------------
		public int prevDungeonID
		{
			get
			{
				// Remembers the last stage with a lower level and stops at the first stage whose
				// level is equal or higher. With levels 1, 2, 3 and this stage at 3, it records
				// the IDs for levels 1 and 2 and returns level 2's ID. A stage at the group's
				// lowest level gets 0. The result is the nearest lower level only when the list is
				// in ascending level order.
				int iPrevDungeonID = 0;

				List<NDungeonStageData> lstDungeonStage = NDungeonStageData.GetGroupList( this.groupID );
				if( lstDungeonStage != null )
				{
					for( int i = 0, iCount = lstDungeonStage.Count; i < iCount; i++ )
					{
						if( lstDungeonStage[ i ].battleLevel >= this.battleLevel )
						{
							return iPrevDungeonID;
						}
						else
						{
							iPrevDungeonID = lstDungeonStage[ i ].Id;
						}
					}
				}

				return iPrevDungeonID;
			}
		}

		//---------------------------------------------
		// 해당 던전 테이블의 다음 아이디 리턴하기 (단계별로 이동하기 위해서)
		// 없을때 0
		//---------------------------------------------
		public int nextDungeonID
		{
			get
			{
				// Returns the first stage in list order whose level is above this one. With levels
				// 1, 2, 3 and this stage at 1, it gives level 2's ID; at the top level it returns
				// 0.
				List<NDungeonStageData> lstDungeonStage = GetGroupList( this.groupID );
				if( lstDungeonStage != null )
				{
					for( int i = 0, iCount = lstDungeonStage.Count; i < iCount; i++ )
					{
						if( lstDungeonStage[ i ].battleLevel > this.battleLevel )
						{
							return lstDungeonStage[ i ].Id;
						}
					}
				}

				return 0;
			}
		}

		
		//-----------------------------------------------
		// 키 입력/출력
		//-----------------------------------------------
		public override int Id { get{ return Key; } }


		//-----------------------------------------------
		// 테이블
		//-----------------------------------------------
		private static Dictionary<int, List<NDungeonStageData>>	s_dicDugeonGroups = new Dictionary<int, List<NDungeonStageData>>();
		public static IDictionary<int, NDungeonStageData> Table { get { return s_table; } }
		public static NDungeonStageData GetTableData( int argId )
		{
			return GetTableDataInternal( argId );
		}

		//-------------------------------------------------------------
		// 같은 그룹의 리스트 가져오기
		//-------------------------------------------------------------
		public static List<NDungeonStageData> GetGroupList( int argGroupID )
		{
			// On a cache miss the whole table is scanned, and the result is cached even when
			// empty. A group ID with no stages therefore gets an empty list rather than null, and
			// later calls skip the scan.
			List<NDungeonStageData> lstResult = null;
			s_dicDugeonGroups.TryGetValue( argGroupID, out lstResult );
			if( lstResult == null )
			{
				lstResult = new List<NDungeonStageData>();
				// Rows are added in s_table's enumeration order, which fixes the order that the
				// prev and next lookups walk.
				foreach( NDungeonStageData item in s_table.Values )
				{
					if( item == null || item.groupID != argGroupID )
						continue;

					lstResult.Add( item );
				}

				s_dicDugeonGroups[ argGroupID ] = lstResult;
			}

			return lstResult;
		}

		//-----------------------------------------------
		// 기본 
		//-----------------------------------------------
		public NDungeonStageData() : base() { }
		
		//-----------------------------------------------
		// 초기화
		//-----------------------------------------------
		static NDungeonStageData()
		{
			// Runs once before any static member is used, so loading happens before Table,
			// GetTableData or GetGroupList run.
			LoadTable( "tables/DungeonStageTable.json", true );
		}
	}
}
