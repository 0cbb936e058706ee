namespace FenbeTia
{
	using System.Collections.Generic;

	//-----------------------------------------------
	// 장비 강화
	//-----------------------------------------------
	public class EquipUpgradeData : TableBaseId< int, EquipUpgradeData >
	{
		// 테이블 데이터
		private int		Key;
		
		// 강화 성공률
		private float 	SuccessRate;				// 강화 성공률 : 일반
		private float 	SuccessRate_Grade2;			// 강화 성공률 : 고급
		private float 	SuccessRate_Grade3;			// 강화 성공률 : 희귀
		private float 	SuccessRate_Grade4;			// 강화 성공률 : 영웅
		private float 	SuccessRate_Grade5;			// 강화 성공률 : 전설

		// 강화에 필요한 PriceData 셋업
		private int 	Grade_1_Stone;				// 강화 비용 : 일반 - 강화석
		private double 	Grade_1_Gold;				// 강화 비용 : 일반 - 골드
		private double	Grade_1_SellGold;			// 판매 골드 : 일반
		private int 	Grade_2_Stone;				// 강화 비용 : 고급 - 강화석
		private double	Grade_2_Gold;				// 강화 비용 : 고급 - 골드
		private double	Grade_2_SellGold;			// 판매 골드 : 고급
		private int 	Grade_3_Stone;				// 강화 비용 : 희귀 - 강화석
		private double	Grade_3_Gold;				// 강화 비용 : 희귀 - 골드
		private double	Grade_3_SellGold;			// 판매 골드 : 희귀
		private int 	Grade_4_Stone;				// 강화 비용 : 영웅 - 강화석
		private double	Grade_4_Gold;				// 강화 비용 : 영웅 - 골드
		private double	Grade_4_SellGold;			// 판매 골드 : 영웅
		private int 	Grade_5_Stone;				// 강화 비용 : 전설 - 강화석
		private double	Grade_5_Gold;				// 강화 비용 : 전설 - 골드
		private double	Grade_5_SellGold;			// 판매 골드 : 전설

		//-----------------------------------------------
		// Interface
		//-----------------------------------------------
		public float GetSuccessRate( EQUIP_GRADE argGrade )
		{
			// Only the five grades up to LEGEND have a rate column. MYSTIC, NONE and any other
			// value give 0.
			switch( argGrade )
			{
				case EQUIP_GRADE.COMMON: 	return SuccessRate;
				case EQUIP_GRADE.UNCOMMON:	return SuccessRate_Grade2;
				case EQUIP_GRADE.RARE:		return SuccessRate_Grade3;
				case EQUIP_GRADE.EPIC:		return SuccessRate_Grade4;
				case EQUIP_GRADE.LEGEND:	return SuccessRate_Grade5;
			}

			return 0.0f;
		}

		//-----------------------------------------------
		// Functions
		//-----------------------------------------------
		public PriceData GetPriceData( EQUIP_GRADE argGrade )
		{
			// Uses the same grade-to-column mapping as GetSuccessRate. MYSTIC and other unlisted
			// grades give PriceData.empty, where all three values are zero.
			switch( argGrade )
			{
				case EQUIP_GRADE.COMMON:
					return new PriceData( Grade_1_Stone, Grade_1_Gold, Grade_1_SellGold );
					
				case EQUIP_GRADE.UNCOMMON:
					return new PriceData( Grade_2_Stone, Grade_2_Gold, Grade_2_SellGold );
					
				case EQUIP_GRADE.RARE:
					return new PriceData( Grade_3_Stone, Grade_3_Gold, Grade_3_SellGold );

				case EQUIP_GRADE.EPIC:
					return new PriceData( Grade_4_Stone, Grade_4_Gold, Grade_4_SellGold );

				case EQUIP_GRADE.LEGEND:
					return new PriceData( Grade_5_Stone, Grade_5_Gold, Grade_5_SellGold );
			}

			return PriceData.empty;
		}

		// 강화 비용 리스트를 리턴한다.
		public List< CurrencyAmount > GetUpgradePrices( EQUIP_GRADE argGrade )
		{
			// Only positive costs are listed, upgrade stone first and gold second. For example, 3
			// stones and 0 gold give a single stone entry, and a grade with no cost gives an empty
			// list. Sell gold is never included here; read it from GetPriceData.
			List< CurrencyAmount > lstPriceList = new List< CurrencyAmount >();
			
			PriceData priceData = GetPriceData( argGrade );
			if( priceData.upgradeStone > 0 )
			{
				lstPriceList.Add( new CurrencyAmount( CURRENCY.ITEM_UPGRADE_STONE, priceData.upgradeStone ) );
			}

			if( priceData.priceGold > 0 )
			{
				lstPriceList.Add( new CurrencyAmount( CURRENCY.GOLD, priceData.priceGold ) );
			}

			return lstPriceList;
		}

		//-----------------------------------------------
		// 보조 구조체
		//-----------------------------------------------
		public struct PriceData
		{
			/// <summary>
			/// All three values are zero, so GetUpgradePrices lists nothing for this value.
			/// </summary>
			public static readonly PriceData empty = new PriceData( 0, 0, 0 );
			
			private int m_iStone;	private double m_dPriceGold; private double m_dSellGold;
			
			public PriceData( int argStone, double argPriceGold, double argSellGold )
			{
				m_iStone = argStone;				m_dPriceGold = argPriceGold;		m_dSellGold = argSellGold;
			}
			
			public int upgradeStone { get { return m_iStone; } }
			public double priceGold { get { return m_dPriceGold; } }
			public double sellGold { get { return m_dSellGold; } }
		}

		//-----------------------------------------------
		// 로딩/저장
		//-----------------------------------------------
		public override int Id{ get{ return Key; } }

		//-----------------------------------------------
		// 테이블
		//-----------------------------------------------
		public static IDictionary< int, EquipUpgradeData > Table { get { return s_table; } }
		public static EquipUpgradeData GetTableData( int argId )
		{
			return GetTableDataInternal( argId );
		}

		//-----------------------------------------------
		// 기본 
		//-----------------------------------------------
		public EquipUpgradeData() : base () { }
		
		//-----------------------------------------------
		// 초기화
		//-----------------------------------------------
		static EquipUpgradeData()
		{
			// Runs on first use of the type, so the table is loaded before any lookup.
			LoadTable( "tables/EquipUpgradeTable.json", true );
		}
	}
}
