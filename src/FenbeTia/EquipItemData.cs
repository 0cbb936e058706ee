/*
 * Row type for the equipment table, which the static constructor loads from
 * tables/EquipItemTable.json before the class is first used. Each row holds a grade, a type, a max
 * level and two option groups, and each group is an ID plus the number of options to draw from it.
 * GetRandomOptions rolls option IDs from those groups through NOptionStat. The static helpers scan
 * Table to list the item IDs of one grade or to pick one of them at random.
 */
namespace FenbeTia
{
	using System.Collections.Generic;
	using ObvaTro;

	/// <summary>
	/// 기본 장비 테이블 데이터, 강화를 통해서 추가 장비 스탯이 차이남.
	/// </summary>
	public class EquipItemData : TableBaseId< int, EquipItemData >
	{
		// 테이블 데이터
		private int		Key;
		private string	Name = string.Empty;
		private string	Desc = string.Empty;
		private string	Icon = string.Empty;
		/// <summary>
		/// Grade and EquipType are stored as bytes and cast to the enums by grade and type with no
		/// range check.
		/// </summary>
		private byte 	Grade;
		private byte 	EquipType;
		private int		MaxLv;
		private int 	OptionStat_Group1_ID;
		private byte	OptionStat_Group1_Count;
		private int 	OptionStat_Group2_ID;
		private byte 	OptionStat_Group2_Count;

		//-----------------------------------------------
		// Interface
		//-----------------------------------------------
		public EQUIP_GRADE grade{ get { return (EQUIP_GRADE)Grade; } }
		public EQUIP_TYPE type { get { return (EQUIP_TYPE)EquipType; } }
		
		public string itemName { get{ return Name; } }
		public string itemDesc { get{ return Desc; } }
		public string iconPath { get{ return Icon; } }
		
		public int maxLevel { get{ return MaxLv; } }
		public int optionGroupID_1 { get{ return OptionStat_Group1_ID; } }
		public byte optionCount_1 { get{ return OptionStat_Group1_Count; } }
		public int optionGroupID_2 { get{ return OptionStat_Group2_ID; } }
		public byte optionCount_2 { get{ return OptionStat_Group2_Count; } }
		
		/// <summary>
		/// Index 0 and 1 map to the first and second option group; any other index returns
		/// OptionCount.empty, which reports isEmpty.
		/// </summary>
		public OptionCount GetOption( int argIndex )
		{
			if( argIndex == 0 )
			{
				return new OptionCount( OptionStat_Group1_ID, OptionStat_Group1_Count );
			}
			else if( argIndex == 1 )
			{
				return new OptionCount( OptionStat_Group2_ID, OptionStat_Group2_Count );
			}
			
			return OptionCount.empty;
		}
		
		/// <summary>
		/// 초기화 옵션 목록을 생성해서 리턴 :: OptionStat 테이블 참조ID 목록
		/// </summary>
		public List< int > GetRandomOptions()
		{
			// Group 1 is rolled first, then group 2, for up to Count1 + Count2 IDs; a pick that
			// returns null is skipped and not retried. Counts 2 and 1 give three picks, and one
			// null pick among them leaves two IDs.
			List< int > lstOptionIDs = new List< int >();
			
			for( int i = 0; i < OptionStat_Group1_Count; i++ )
			{
				NOptionStat option = NOptionStat.PickRandomOption( OptionStat_Group1_ID );
				if( option != null )
				{
					lstOptionIDs.Add( option.Id );
				}
			}
			
			for( int i = 0; i < OptionStat_Group2_Count; i++ )
			{
				NOptionStat option = NOptionStat.PickRandomOption( OptionStat_Group2_ID );
				if( option != null )
				{
					lstOptionIDs.Add( option.Id );
				}
			}
			
			return lstOptionIDs;
		}

		//-----------------------------------------------
		// 로딩/저장
		//-----------------------------------------------
		public override int Id{ get{ return Key; } }

		//-----------------------------------------------
		// 테이블
		//-----------------------------------------------
		public static IDictionary< int, EquipItemData > Table { get { return s_table; } }
		public static EquipItemData GetTableData( int argId )
		{
			return GetTableDataInternal( argId );
		}
		
		// 해당 등급의 아이템 ID 리스트 가져오기
		public static List< int > GetGradeItems( EQUIP_GRADE argGrade )
		{
			List< int > lstResult = new List< int >();

			// Scans every row on each call, so the cost grows with table size, and the IDs come
			// out in the dictionary's enumeration order.
			foreach( EquipItemData itemData in Table.Values )
			{
				if( itemData == null )
					continue;

				if( itemData.grade != argGrade )
					continue;

				lstResult.Add( itemData.Id );
			}

			return lstResult;
		}

		// 흭득하게될 랜덤 아이템ID 뽑기
		public static int PickRandomGradeItem( EQUIP_GRADE argGrade )
		{
			List< int > lstResult = GetGradeItems( argGrade );
			if( lstResult == null )
				return 0;

			return lstResult.PickRandomElement();
		}

		//-----------------------------------------------
		// 기본 
		//-----------------------------------------------
		public EquipItemData() : base() { }

		//-----------------------------------------------
		// 초기화
		//-----------------------------------------------
		static EquipItemData()
		{
			LoadTable( "tables/EquipItemTable.json", true );
		}
	}
}
