using System;
using System.Collections.Generic;
using UnityEngine;
using ObvaTro;
using static ObvaTro.EventEx;
using ObvaTro.ObservableType;
using ObvaTro.CloudOnce;

namespace FenbeTia {
	/// <summary>
	/// 상점 구매 처리
	/// </summary>
	public class NShopManager : MonoBehaviour {
		// Callback Events ----------
		public static Type<NShopData> onBuyFailed;
		public static Type<NShopData> onBuyProcess;
		public static Type<NShopData> onBuySuccess;
		/// <summary>
		/// 아이템들의 보상 검증이 이미 다 끝난 상황의 콜백.
		/// param 1: 구매된 상점 데이터
		/// param 2: 구매상품으로 받은 재화(nullable)
		/// param 3: 구매상품으로 받은 RewardData(nullable, BUT !!!NOT NULLABLE if param 2 is null)
		/// param 4: 구매상품으로 받은 장비아이템(nullable)
		/// </summary>
		public static Type<NShopData, CurrencyAmount[], List<RewardData>, List<UserEquipItem>> onBuyRewarded;

		// Local Constants

		const int FREE_CHEST_MAX_COUNT = 1;
		/// <summary>
		/// 6 × 60 × 60 = 21600 seconds, so one chest regenerates every six hours.
		/// </summary>
		const float FREE_CHEST_REGEN_TIME = 6f * 60f * 60f;

		// Local Data

		static CloudData<Dictionary<int, ShopRecord>> s_dicShopRecord = new CloudData<Dictionary<int, ShopRecord>>("CLOUD_SHOP_RECORD", PersistenceType.Latest, null, new Dictionary<int, ShopRecord>());

		/// <summary>
		/// 상점 구매 기록. 키는 상점 ID(NShopData ID)
		/// </summary>
		public static Dictionary<int, ShopRecord> shopRecords {
			// This is the live persisted dictionary. Changes are saved only when SaveLocal is
			// called.
			get { return s_dicShopRecord.value; }
		}

		/// <summary>
		/// 상점 구매 기록 반환
		/// </summary>
		public static ShopRecord GetShopRecord(int argShopID)
		{
			ShopRecord record = null;
			shopRecords.TryGetValue(argShopID, out record);
			return record;
		}

		/// <summary>
		/// 구매 기록. argAmount만큼 구매함.
		/// </summary>
		public static void RecordShopping(NShopData argProduct, int argAmount)
		{
			if(argProduct == null)
				return;

			ShopRecord record = null;
			shopRecords.TryGetValue(argProduct.Id, out record);

			// Limit, buy type and period are copied from the product when the first record is
			// created. Later table changes do not update an existing record.
			if(record == null) {
				record = new ShopRecord(argProduct.Id, argProduct.buyType, argProduct.buyLimit, argProduct.buyPeriod);
				shopRecords[argProduct.Id] = record;
			}

			// The daily reset happens before the increment so a new day starts counting from
			// argAmount.
			if(argProduct.buyType == BUY_TYPE.DAILY && record.isDayPassed)
				record.ClearBuyCount(); // 리셋

			record.IncBuyCount(argAmount);

			// Saved locally after every recorded purchase.
			s_dicShopRecord.SaveLocal();
		}

		/// <summary>
		/// 구매 가능 여부. argNotice:TRUE, 불가능한 경우 콜백함수 호출
		/// </summary>
		public static bool IsPurchasable(NShopData argProduct, int argAmount, bool argNotice = false)
		{
			if(argProduct == null)
				return false;

			// A chained product needs at least one purchase of its previous ID. A missing record
			// counts as never bought.
			if(argProduct.prevID > 0) {
				var record = GetShopRecord(argProduct.prevID);
				if(record == null || record.buyCount <= 0)
					return false;
			}

			return IsPurchasableExcludePrevID(argProduct, argAmount);
		}

		/// <summary>
		/// PrevID 제외한 구매 가능 여부. argNotice:TRUE, 불가능한 경우 콜백함수 호출
		/// </summary>
		public static bool IsPurchasableExcludePrevID(NShopData argProduct, int argAmount, bool argNotice = false)
		{
			if(argProduct == null)
				return false;
			
				// No record, or a daily record from a previous day, means purchasable. Buy types
				// other than ACCOUNT and DAILY are always purchasable here.
				if(argProduct.buyType == BUY_TYPE.ACCOUNT) {
					var record = GetShopRecord(argProduct.Id);
				if(record != null)
					return record.IsPurchasable(argAmount, argNotice);
				}
				else if( argProduct.buyType == BUY_TYPE.DAILY) {
					var record = GetShopRecord(argProduct.Id);
					if(record != null && !record.isDayPassed)
						return record.IsPurchasable(argAmount, argNotice);
				}
			return true;
		}

		/// <summary>
		/// 현재 재화로 구매 가능 여부. 가능성여부 무관. argNotice:TRUE, 불가능한 경우 콜백함수 호출
		/// </summary>
		public static bool IsPurchasableNow(NShopData argProduct, int argAmount = 1, bool argNotice = false)
		{
			if(!IsPurchasable(argProduct, argAmount, argNotice))
				return false;

			// 구매
			if(!NUserManager.HasEnoughMoney(argProduct.price, argNotice))
				return false;

			return true;
		}

		/// <summary>
		/// 상품 구매 시도와 보상 획득
		/// Shop UI에는 이 함수를 사용하지 말 것. 인앱 상점 UI에서는 이 함수를 쓰고, 일반 상점 UI에서는 직접 IsPurchasable와 RewardProduct을 호출.
		/// </summary>
		public static bool ReqBuyProduct(int argShopID)
		{
			return ReqBuyProduct(NShopData.GetTableData(argShopID));
		}

		public static bool IsAdRewardable(int argShopID, bool argNotice = false)
		{
			// 광고보상 가능한지 판별
			NShopData data = NShopData.GetTableData(argShopID);
			if(data == null || !data.isAdProduct)
				return false;

			// 구매가 가능한지 판별
			if(data.buyType != BUY_TYPE.NOT_BUY) {
				var record = GetShopRecord(argShopID);
				if(record != null) {
					return record.IsPurchasable(1, argNotice);
				}
			}
			return true;
		}

		// 광고재화 지급요청
		public static bool ReqRewardAdProduct(int argShopID) {
			// 광고보상 가능한지 판별
			NShopData data = NShopData.GetTableData(argShopID);
			if(data == null || !data.isAdProduct)
				return false;

			// 아이템 지급 처리
			return ReqBuyProduct(data);
		}

		/// <summary>
		/// 상품 구매 시도와 보상 획득
		/// Shop UI에는 이 함수를 사용할 것. 인앱 상점 UI에서는 이 함수를 쓰지 말고, 일반 상점 UI에서는 이 함수를 사용할 것.
		/// </summary>
		public static bool ReqBuyProduct(NShopData argProduct) {
			// All checks run before onBuyProcess and the charge, so a failed check leaves currency
			// untouched. Only the limit failure raises onBuyFailed.
			if(!IsPurchasable(argProduct, 1)) {
				onBuyFailed.Call(argProduct);
				return false;
			}

			// 구매
			if(!NUserManager.HasEnoughMoney(argProduct.price, true))
				return false;

			// 보상아이템의 경우 그 공간이 가득찼으면 지급이 되지 않도록 예외처리 함
			TreasureData.GroupData group = TreasureData.GetGroupData(argProduct.rewardTreasureGroupID);
			if(group != null && group.CheckRewardAvailable(argProduct.rewardTreasureCount, true) == false) {
				return false;
			}

			onBuyProcess.Call(argProduct);

			// Currency is charged before rewards are granted.
			NUserManager.ApplyPrice(argProduct.price, "상점상품구매");

			// 보상 전달
			RewardProduct(argProduct);

			onBuySuccess.Call(argProduct);

			// 로그 : 상점상품 구입
			NLogManager.LogBuyShopProduct(argProduct);
			return true;
		}

		/// <summary>
		/// 아이템 보상 지급
		/// </summary>
		public static void RewardProduct(NShopData argProduct) {
			if(argProduct == null)
				return;

			// Gold rewards scale with the current stage, truncated to int.
			CurrencyAmount[] resultMoneys = argProduct.GetLevelRewards((int)NUserManager.currentStage);
			if(resultMoneys != null) {
 				for(int i = 0; i < resultMoneys.Length; ++i) {
					NUserManager.AddMoney(resultMoneys[i], "상점상품구매");
				}
			}

			// At least one pick is made even when rewardTreasureCount is 0. A group with no rows
			// yields null picks, which grant nothing.
			int itemCount = Mathf.Max(1, argProduct.rewardTreasureCount);
			List<RewardData> resultRewards = new List<RewardData>(itemCount);
			List<UserEquipItem> resultEquips = new List<UserEquipItem>(itemCount);

			for(int i = 0; i < itemCount; ++i) {
				TreasureData pickedTreasure = TreasureData.PickRandomTreasure(argProduct.rewardTreasureGroupID);
				if(pickedTreasure != null)
					NUserManager.ApplyReward(pickedTreasure.rewardData, resultRewards, resultEquips, "상점상품구매");
			}

			if(argProduct.Id == 99001100) {
				// 캐슬패스 체크
				var pf = MissionManager.castlePassSave;
				if(pf != null)
					pf.SetEnablePass();
			}

			// The purchase is recorded here, so the ad and free-chest paths also count toward
			// limits.
			RecordShopping(argProduct, 1);
			// resultMoneys includes zero-amount slots.
			onBuyRewarded.Call(argProduct, resultMoneys, resultRewards, resultEquips);
		}

		void OnUserInitialized(bool argSuccess)
		{
		}

		void OnDestroy()
		{
			// Pairs with the observer added in Start so a destroyed component is not called.
			NUserManager.isInitialized.DelObserver(OnUserInitialized);
		}

		void Start()
		{
			NUserManager.isInitialized.AddObserver(OnUserInitialized, true);
		}

		void Update() {
			// The free chest regenerates only while this component's Update runs.
			s_iFreeItemChest.Update();
		}
			
		// 무료상점
		static CloudGenPoint s_iFreeItemChest = new CloudGenPoint("CLOUD_FREE_ITEM_CHEST", FREE_CHEST_MAX_COUNT, FREE_CHEST_REGEN_TIME, false);
			
		public static ObEncInt freeItemChest { get { return s_iFreeItemChest.pointObserver; } }
		public static ObInt freeItemChestGenRemainSeconds { get { return s_iFreeItemChest.remainSeconds; } }

		/// <summary>
		/// 무료상점 상품 구매
		/// </summary>
		public static void ReqRewardFreeChest(int argChestProductID) {
			s_iFreeItemChest.UsePoint(1);
			
			NShopData product = NShopData.GetTableData(argChestProductID);
			if(product == null)
				return;

			// 구한 아이템을 보상한다.
			NShopManager.RewardProduct(product);

			// This path skips limit, money and space checks and onBuyProcess. Only RewardProduct
			// and the success event run.
			onBuySuccess.Call(product);
		}
	}
}
