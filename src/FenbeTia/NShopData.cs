using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;
using ObvaTro;
using ObvaTro.ObservableType;
using ObvaTro.CloudOnce;
using ObvaTro.EncryptType;

namespace FenbeTia
{
	/// <summary>
	/// 상점정보
	/// </summary>
	public class NShopData : TableBaseId<int, NShopData> {
		// Fields

		int Key = 0; // 상점 상품 ID 값(!! 게임서버에서 상점 구매 요청 시 이 값을 사용하므로 바꾸면 안됨)
		int PrevKey = 0; // 이전 ID 값(>0일 때, 이전 ID를 구매한 경우에만 상점 상품이 표시됨)
		int OpenWave = 0; // 상점 오픈 Wave
		string Name = string.Empty; // 상품명
		string Desc = string.Empty; // 상세설명
		string SubDesc = string.Empty; // 리스트 설명
		float MarketValue = 0f; // 게시가 배율
		string Icon = string.Empty; // 상점상품 아이콘 이미지 (File name에 쓰임)
		int Outline = 0; // 외각 연출 (0: 없음, 1: Version1, 2: Version2, ... etc)
		int MainTab = 0; // 상점 Tab No (1: Treasure, 2: Gem, 3: Training, 4: Event, 5: Special, 6: InApp)
		int Tab2 = 0; // 중복 노출 상점 Tab No (2번 이상의 Tab에 노출되고자 할 때 쓰임 - Shop Ads시리즈 관련)
		int BuyType = 0; // 구매 카운트 초기화 방식 (0: Cumulative, 1: By Session, 2: Daily)
		int MaxBuy_Count = 0; // 구매 횟수 제한 (중복 구매에 대한 Limit)
		float MaxBuy_Cooltime = 0f; // 상점 주기 구매 쿨타임 (sec 단위))

		int Buy_PriceType = 0; // 구매가격 종류 (e.g CURRENCY.GOLD)
		long Buy_PriceCount = 0; // 구매가격 수량
		int Reward_PriceType = 0; // 재화보상 종류 (e.g CURRENCY.GEM)
		double Reward_PriceCount = 0; // 재화보상 수량
		int Reward_PriceType_2 = 0; // 재화보상 종류 2 (e.g CURRENCY.GEM)
		double Reward_PriceCount_2 = 0; // 재화보상 수량 2
		int Reward_PriceType_3 = 0; // 재화보상 종류 3 (e.g CURRENCY.GEM)
		double Reward_PriceCount_3 = 0; // 재화보상 수량 3
		int Reward_Treasure_GroupID = 0; // 보상 아이템이 등록된 테이블의 그룹 ID
		int Reward_Treasure_Count = 0; // 보상아이템 보상 개수

		int Day = 0; // 누적 일수 (누적 할인 상점 한정)
		int RepeatReward_PriceType = 0; // 지속 보상 재화 종류 (e.g GEM)
		double RepeatReward_PriceCount = 0; // 지속 보상 재화 개수
		int BuyPeriod = 0; // 구매 가능 기간 (계정 생성 후 N시간/일이 지나면 구매 불가능. hour단위)

		int OpenCondition_Value = 0; // 상점 오픈 조건 UnitID (UnitID는 목록 또는 별개 sheet 표 따로 만들어 달라함)

		string Android_ProductId = string.Empty; // Android 스토어 상품 ID
		string Apple_ProductId = string.Empty; // Apple 스토어 상품 ID

		/// <summary>
		/// 이전 상품 ID
		/// </summary>
		public int prevID { get { return PrevKey;} }
		public int openWave { get { return OpenWave;} }
		public string productName { get { return Name;} }
		public string descriptionFormat { get { return Desc;} }
		public string descriptionShort { get { return SubDesc;} }
		public float marketValueMultiplier { get { return MarketValue;} }
		public string icon { get { return Icon;} }
		public int outline { get { return Outline;} }
		public int tabNo { get { return MainTab;} }
		/// <summary>
		/// Raw table ints are cast to enums unchecked, so undefined values pass through.
		/// </summary>
		public SHOP_TAB shopTab { get { return (SHOP_TAB)tabNo;} }
		public BUY_TYPE buyType { get { return (BUY_TYPE)BuyType;} }
		public int buyLimit { get { return MaxBuy_Count;} }

		/// <summary>
		/// Key - 상점 ID 값(!! 게임서버에서 상점 구매 요청 시 이 값을 사용하므로 바꾸면 안됨)
		/// </summary>
		public override int Id { get { return Key;} }

		/// <summary>
		/// 주요 재화 종류
		/// </summary>
		public CURRENCY mainRewardType { get { return (CURRENCY)Reward_PriceType;} }

		
		/// <summary>
		/// 구매가격
		/// </summary>
		public CurrencyAmount price { get { return new CurrencyAmount((CURRENCY)Buy_PriceType, Buy_PriceCount);} }

		/// <summary>
		/// 현금성 상품인지
		/// </summary>
		public bool isCashProduct { get { return Buy_PriceType == (int)CURRENCY.CASH;} }

		/// <summary>
		/// 광고성 상품인지(광고보상하고는 다름.)
		/// </summary>
		public bool isAdProduct { get { return Buy_PriceType == (int)CURRENCY.AD;} }
		public int buyPeriod { get { return BuyPeriod;} }
		public int openConditionUnitID { get { return OpenCondition_Value;} }
		/// <summary>
		/// Mobile 스토어에서 사용하는 id(subscription 포함)
		/// </summary>
		public string storeProductID { get { return Android_ProductId;} }
		/// <summary>
		/// 보상별 수량 반환
		/// </summary>
		public CurrencyAmount[] moneyRewards { get { 
				// Always three entries, unused slots included, and a new array on every call.
				return new CurrencyAmount[] {
					new CurrencyAmount((CURRENCY)Reward_PriceType, Reward_PriceCount),
					new CurrencyAmount((CURRENCY)Reward_PriceType_2, Reward_PriceCount_2),
					new CurrencyAmount((CURRENCY)Reward_PriceType_3, Reward_PriceCount_3)
				};
			} 
		}
		/// <summary>
		/// 캐슬레벨에 대응한 보상수량 반환
		/// </summary>
		public CurrencyAmount[] GetLevelRewards(int argLevel)
		{
			// Only GOLD is scaled by castle level. For example, 1000 gold with a multiplier of 2.5
			// gives 2500, while gems stay unchanged.
			return new CurrencyAmount[] {
					CreateLevelReward((CURRENCY)Reward_PriceType, Reward_PriceCount, argLevel),
					CreateLevelReward((CURRENCY)Reward_PriceType_2, Reward_PriceCount_2, argLevel),
					CreateLevelReward((CURRENCY)Reward_PriceType_3, Reward_PriceCount_3, argLevel)
				};
		}
		/// <summary>
		/// 보상 아이템 그룹 ID
		/// </summary>
		public int rewardTreasureGroupID { get { return Reward_Treasure_GroupID;} }
		/// <summary>
		/// 선택보상 개수
		/// </summary>
		public int rewardTreasureCount { get { return Reward_Treasure_Count;} }
		/// <summary>
		/// 누적 일수
		/// </summary>
		public int repeatDays { get { return Day;} }
		/// <summary>
		/// 계속 보상 금액
		/// </summary>
		public CurrencyAmount repeatRewardMoney { get { return new CurrencyAmount((CURRENCY)RepeatReward_PriceType, RepeatReward_PriceCount);} }

		/// <summary>
		/// 캐슬레벨에 따른 재화보상 계산
		/// </summary>
		static CurrencyAmount CreateLevelReward(CURRENCY argCurrency, double argAmount, int argLevel)
		{
			double amount = argAmount;
			if(argCurrency == CURRENCY.GOLD)
				amount = argAmount * NRewardSettings.data.GetShopGoldMultiplier(argLevel);

			return new CurrencyAmount(argCurrency, amount);
		}

		/// <summary>
		/// 탭번호별 상품들 반환
		/// </summary>
		public static IEnumerable<NShopData> GetTabProducts(int argTabNo)
		{
			IEnumerable<NShopData> products = null;
			// The cache holds a deferred Where query, so it is re-evaluated against Table on each
			// enumeration. A product whose Tab2 matches also appears in that second tab.
			if(!s_dicTabProducts.TryGetValue(argTabNo, out products)) {
				products = Table.Values.Where(x => x.MainTab == argTabNo || x.Tab2 == argTabNo);
				s_dicTabProducts[argTabNo] = products;
			}
			return products;
		}

		static Dictionary<int, IEnumerable<NShopData>> s_dicTabProducts = new Dictionary<int, IEnumerable<NShopData>>();

		static Dictionary<string, NShopData> s_dicStoreProducts = new Dictionary<string, NShopData>();

		/// <summary>
		/// 스토어 상품키로 상품 반환
		/// </summary>
		public static NShopData GetStoreProduct(string argProductID)
		{
			NShopData data = null;
			// A null product ID throws. An unknown ID returns null.
			s_dicStoreProducts.TryGetValue(argProductID, out data);
			return data;
		}

		/// <summary>
		/// 로드 후 테이블 가공
		/// </summary>
		static void PostProcess()
		{
			// Cleared so that a rebuild does not keep entries from an earlier load.
			s_dicStoreProducts.Clear();

			foreach(var kv in Table) {
				var data = kv.Value;
				// Products without a store ID are not indexed and cannot be found by
				// GetStoreProduct.
				if(data == null || string.IsNullOrEmpty(data.storeProductID))
					continue;

				// On a duplicate store ID the first row is kept and later rows are only logged.
				try {
					s_dicStoreProducts.Add(data.storeProductID, data);
				}
				catch {
					DebugEmpty.LogErrorFormat("NShopData.PostProcess() is failed! {0} is already exist", data.storeProductID);
				}
			}
		}

		/// <summary>
		/// Runs on first access to NShopData. Field initializers run before this body, so
		/// s_dicStoreProducts already exists when PostProcess fills it.
		/// </summary>
		static NShopData()
		{
			LoadTable("tables/ShopTable.json", true);
			PostProcess();
		}

		public static new IDictionary<int, NShopData> Table { get { return s_table; } }

		/// <summary>
		/// 상점 data 가져오기
		/// </summary>
		public static NShopData GetTableData( int argId) {
			// Returns null for an unknown shop ID.
			return GetTableDataInternal(argId);
		}
	}
}
