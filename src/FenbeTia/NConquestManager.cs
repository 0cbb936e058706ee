/*
 * Tracks the player's conquered territories and turns them into idle currency income. Each owned
 * conquest adds its table reward to per-currency totals. Every 60 seconds of elapsed time, those
 * totals are multiplied by the number of whole intervals and poured into per-currency storages,
 * each capped by its storage level. That happens at scene start for time spent away, and through a
 * carriage animation while the app is focused. Collecting pays out storages holding at least 1
 * unit and zeroes them, while the battle section seeds and deploys hero and captain decks and
 * holds the chosen stage until ReqStartBattle launches it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using ObvaTro;
using ObvaTro.CloudOnce;
using ObvaTro.ObservableType;
using static ObvaTro.EventEx;

namespace FenbeTia
{
	public class NConquestManager : MonoBehaviour
	{
		/// <summary>
		/// Fired with the new record after a conquest is added and its income counted.
		/// </summary>
		public static Type<UserConquest> onAddConquest = new Type<UserConquest>();
		/// <summary>
		/// Fired with the currency and its new running total whenever an income total changes.
		/// </summary>
		public static Type<CURRENCY, double> onChangedConquestIncome = new Type<CURRENCY, double>();
		#region users
		/// <summary>
		/// Owned conquests keyed by conquest ID and persisted under a cloud key; an ID appears at
		/// most once because AddUserConquest refuses duplicates.
		/// </summary>
		static CloudData<Dictionary<int, UserConquest>> s_dicUserConquests = 
			new CloudData<Dictionary<int, UserConquest>>("CLOUD_USER_CONQUESTS", PersistenceType.Latest, null, new Dictionary<int, UserConquest>());
		public static Dictionary<int, UserConquest> userConquests { get { return s_dicUserConquests.value; } }
		/// <summary>
		/// Returns null when the ID has not been conquered.
		/// </summary>
		public static UserConquest GetUserConquest(int argConquestID)
		{
			UserConquest user = null;
			userConquests.TryGetValue(argConquestID, out user);
			return user;
		}

		/// <summary>
		/// Returns null and changes nothing when the ID has no table row or is already owned.
		/// Otherwise it creates the record, saves it locally, adds its current-level reward to the
		/// income totals and then fires onAddConquest.
		/// </summary>
		static UserConquest AddUserConquest(int argConquestID)
		{
			var data = NConquestData.GetTableData(argConquestID);
			if(data == null)
				return null;

			var user = GetUserConquest(argConquestID);
			if(user != null)
			{
				DebugEmpty.LogWarningFormat("NConquestManager.AddUserConquest({0}) already added conquest!", argConquestID);
				return null;
			}

			// When this is the first conquest, the collect clock starts now. That way the offline
			// accrual in InitializeStorage measures only time since income began, not time since
			// the DateTime.MinValue default.
			if(s_dicUserConquests.value.Count <= 0)
				s_dateLastStorageCollect.SetValue(TimeManager.Now);

			user = new UserConquest(argConquestID);
			s_dicUserConquests.value[argConquestID] = user;
			s_dicUserConquests.SaveLocal();

			AddConquestIncome(data.GetReward(user.level));
			onAddConquest.Call(user);

			return user;
		}

		public static void FailedConquest(int argConquestID)
		{
		}
		/// <summary>
		/// Clearing a conquest stage grants ownership; clearing it again logs a warning and does
		/// nothing.
		/// </summary>
		public static void ClearConquest(int argConquestID)
		{
			AddUserConquest(argConquestID);
		}

		/// <summary>
		/// Pays the gold and gem cost of the current level and raises the level. Returns null
		/// without spending when the conquest is not owned, has no table row, or either currency is
		/// short. Both checks run before either charge, so a failure never leaves half the price
		/// paid.
		/// </summary>
		public static UserConquest ReqLevelUpUserConquest(int argConquestID)
		{
			var user = GetUserConquest(argConquestID);
			if(user == null)
				return null;

			var data = NConquestData.GetTableData(argConquestID);
			if(data == null)
				return null;

			// 재화 검사
			// 골드
			var gold = data.GetUpgradeGold(user.level);
			if(!NUserManager.HasEnoughMoney(CURRENCY.GOLD, gold))
				return null;
			// 젬
			var gem = data.GetUpgradeGem(user.level);
			if(!NUserManager.HasEnoughMoney(CURRENCY.GEM, gem))
				return null;

			// 정상적으로 재화 사용가능
			// 재화 소모
			NUserManager.ApplyPrice(CURRENCY.GOLD, gold, "점령지레벨업");
			NUserManager.ApplyPrice(CURRENCY.GEM, gem, "점령지레벨업");

			// Only the difference between the next-level and current-level reward is added, so the
			// total stays the sum of each conquest's current reward; for example, 10 at level 3
			// and 14 at level 4 adds 4. It is computed before LevelUp, while user.level is still
			// the old level.
			double prev_orig = data.GetRewardAmount(user.level);
			double cur_orig = data.GetRewardAmount(user.level + 1);
			AddConquestIncome(data.rewardType, cur_orig - prev_orig);

			// 점령지 레벨업.
			user.LevelUp();

			s_dicUserConquests.SaveLocal();

			return user;
		}

		/// <summary>
		/// Runs once the play scene is ready: it first credits income earned while away, then
		/// starts the in-session interval clock.
		/// </summary>
		void OnSceneReady()
		{
			InitializeStorage();
			StartIncome();
		}

		/// <summary>
		/// Redeploys units only while a conquest battle is being prepared, and only when the
		/// changed deck is the conquest deck of its type; edits to other decks are ignored.
		/// </summary>
		void OnDeckChanged(UserDeck argDeck)
		{
			if(!isInBattleReady || argDeck == null || argDeck != GetConquestDeck(argDeck.type))
				return;

			NHeroManager.ReqDeployUnits(argDeck);
		}
		/// <summary>
		/// A unit that changed class is swapped into the conquest decks in place of its previous
		/// ID; a null unit writes 0 into that slot.
		/// </summary>
		void OnUnitClassChanged(UserUnit argUserUnit, int argPrevID)
		{
			CorrectConquestDeck(argUserUnit != null ? argUserUnit.unitID : 0, argPrevID);
		}

		void OnDestroy()
		{
			UserDeck.onChanged.Delete(OnDeckChanged);
			UserUnit.onClassChange.Delete(OnUnitClassChanged);
			PlayScene.onSceneReady.Delete(OnSceneReady);
		}
		/// <summary>
		/// Handles both startup orders: if the scene was already ready before this component
		/// started, setup runs at once, otherwise it waits for the event. OnDestroy removes all
		/// three handlers.
		/// </summary>
		void Start()
		{
			UserDeck.onChanged.Add(OnDeckChanged);
			UserUnit.onClassChange.Add(OnUnitClassChanged);

			if(PlayScene.sceneState == SceneState.SceneReady)
				OnSceneReady();
			else
				PlayScene.onSceneReady.Add(OnSceneReady);
		}

		void Update()
		{
			// 수입/출납 처리.
			UpdateIncome();
		}

		#endregion

		#region incomes
		/// <summary>
		/// Seconds per income tick; both offline and in-session accrual count whole multiples of
		/// it.
		/// </summary>
		public const float CONQUEST_INCOME_INTERVAL = 60f;

		/// <summary>
		/// Income per tick for each currency, held only in memory. InitializeIncomes rebuilds it,
		/// and conquest adds and level-ups adjust it.
		/// </summary>
		static Dictionary<CURRENCY, double> s_dicTotalIncomes = new Dictionary<CURRENCY, double>(CurrencyComparer.Instance);
		public static Dictionary<CURRENCY, double> totalIncomes { get { return s_dicTotalIncomes; } }
		public static double GetConquestIncome(CURRENCY argType)
		{
			double value = 0.0;
			s_dicTotalIncomes.TryGetValue(argType, out value);
			return value;
		}

		/// <summary>
		/// Recomputes the totals from scratch using every owned conquest's current-level reward,
		/// skipping null records and IDs missing from the table.
		/// </summary>
		public static void InitializeIncomes()
		{
			s_dicTotalIncomes.Clear();
			foreach (var user in userConquests.Values)
			{
				if(user == null)
					continue;
				
				var data = NConquestData.GetTableData(user.conquestID);
				if(data == null)
					continue;

				var inapp = data.GetReward(user.level);
				AddConquestIncome(inapp);
			}
		}
		static void AddConquestIncome(CurrencyAmount argAmount)
		{
			AddConquestIncome(argAmount.type, argAmount.amount);
		}
		/// <summary>
		/// Adds to the running total for one currency, starting from 0 when the entry is absent,
		/// and broadcasts the new total.
		/// </summary>
		static void AddConquestIncome(CURRENCY argType, double argAmount)
		{
			double prev = 0.0;
			s_dicTotalIncomes.TryGetValue(argType, out prev);
			double cur = prev + argAmount;
			s_dicTotalIncomes[argType] = cur;
			onChangedConquestIncome.Call(argType, cur);
		}
		#endregion

		#region storages
		/// <summary>
		/// Storage upgrades are capped at 360 ticks of income, that is, six hours' worth at one
		/// tick per minute.
		/// </summary>
		const int STORAGE_MAX_CAPACITY_MINUTES = 60 * 6; // 시간 획득량.

		/// <summary>
		/// Uncollected amount per currency, persisted to the cloud.
		/// </summary>
		static CloudData<Dictionary<CURRENCY, double>> s_dicStorageCurrencies = 
			new CloudData<Dictionary<CURRENCY, double>>("CLOUD_STORAGE_CURRENCY", PersistenceType.Latest, null, new Dictionary<CURRENCY, double>(CurrencyComparer.Instance));
		public static Dictionary<CURRENCY, double> storageCurrencies { get { return s_dicStorageCurrencies.value; } }

		/// <summary>
		/// Time of the last deposit or collection; offline accrual is measured from here.
		/// </summary>
		static CloudValueDateTime s_dateLastStorageCollect = 
			new CloudValueDateTime("CLOUD_STORAGE_COLLECT_TIME", PersistenceType.Latest, DateTime.MinValue, DateTime.MinValue);

		/// <summary>
		/// Upgrade level per currency storage; GetUserStorage creates entries on first access.
		/// </summary>
		static CloudData<Dictionary<CURRENCY, UserStorage>> s_dicUserStorages = 
			new CloudData<Dictionary<CURRENCY, UserStorage>>("CLOUD_USER_STORAGES", PersistenceType.Latest, null, new Dictionary<CURRENCY, UserStorage>(CurrencyComparer.Instance));

		/// <summary>
		/// Currencies whose storage has reached its maximum. Held only in memory, the list makes
		/// GetConquestIncomes skip further income for them.
		/// </summary>
		static List<CURRENCY> s_lstFullStorages = new List<CURRENCY>();
		public static List<CURRENCY> fullStorages { get { return s_lstFullStorages; } }


		public static ObvaTro.EventEx.Type onEmptyStorage = new ObvaTro.EventEx.Type();
		public static Type<List<CurrencyAmount>> onConquestStorage = new Type<List<CurrencyAmount>>();
		public static Type<List<CurrencyAmount>, bool> onCollectStorage = new Type<List<CurrencyAmount>, bool>();
		public static Type<STORAGE_LEVELUP_ERROR> onStorageLevelUpFailed = new Type<STORAGE_LEVELUP_ERROR>();
		public static Type<List<CURRENCY>> onFullStorages = new Type<List<CURRENCY>>();

		public static double GetStorageAmount(CURRENCY argType)
		{
			double amount = 0f;
			storageCurrencies.TryGetValue(argType, out amount);
			return amount;
		}

		/// <summary>
		/// Never returns null: a missing storage is created at level 1, stored and saved locally.
		/// </summary>
		public static UserStorage GetUserStorage(CURRENCY argType)
		{
			UserStorage user = null;
			s_dicUserStorages.value.TryGetValue(argType, out user);

			if(user == null)
			{
				user = new UserStorage(argType);
				s_dicUserStorages.value[argType] = user;
				s_dicUserStorages.SaveLocal();
			}

			return user;
		}

		/// <summary>
		/// Credits the whole ticks elapsed since the last deposit or collection; for example, 150
		/// minutes away gives 150 ticks, and each income is multiplied by 150. Leftover seconds are
		/// dropped because AddStorage resets the clock to now.
		/// </summary>
		void InitializeStorage()
		{
			TimeSpan diff = TimeManager.Now - s_dateLastStorageCollect.value;
			var cnt = GetConquestIncomeCount((float)diff.TotalSeconds);
			if(cnt <= 0)
				return;

			GetConquestIncomes(ref m_lstCarriageIncomes, cnt);
			if(m_lstCarriageIncomes.Count <= 0)
				return;

			AddStorage(m_lstCarriageIncomes);
		}
		/// <summary>
		/// Deposits amounts clamped to each storage's maximum, keeps the full list in step, saves,
		/// resets the collect clock and reports only what was actually added. For example, holding
		/// 80 and receiving 50 with a max of 100 stores 100, reports 20 and marks the currency
		/// full. If nothing fits, listeners receive null.
		/// </summary>
		static void AddStorage(List<CurrencyAmount> argCurrencies)
		{
			List<CurrencyAmount> storages = null;

			foreach (var it in argCurrencies)
			{
				double amount = 0.0;
				s_dicStorageCurrencies.value.TryGetValue(it.type, out amount);
				double cap = amount + it.amount;

				// 유저의 최고 용량을 얻어옵니다.
				var user = GetUserStorage(it.type);
				if(user != null)
				{
					var max = user.GetMaxStorage();
					cap = Math.Min(cap, max);

					// 이제 정확한 적용분만큼만 저장을 시작합니다.
					if(cap < max)
					{
						if(s_lstFullStorages.Remove(it.type))
							onFullStorages.Call(s_lstFullStorages);
					}
					else if(!s_lstFullStorages.Contains(it.type))
					{
						s_lstFullStorages.Add(it.type);
						onFullStorages.Call(s_lstFullStorages);
					}
				}

				s_dicStorageCurrencies.value[it.type] = cap;

				var save = cap - amount;
				if(save > 0)
				{
					if(storages == null)
						storages = new List<CurrencyAmount>();

					storages.Add(new CurrencyAmount(it.type, save));
				}
			}

			s_dicStorageCurrencies.SaveLocal();
			s_dateLastStorageCollect.SetValue(TimeManager.Now);
			onConquestStorage.Call(storages);
		}

		/// <summary>
		/// True when any currency holds at least 1 unit; with argNotice set, an empty result also
		/// fires onEmptyStorage.
		/// </summary>
		public static bool IsCollectable(bool argNotice = false)
		{
			// 최소치(수령 가능 최저 갯수) 이상이 없을경우 안됩니다.
			foreach (var it in s_dicStorageCurrencies.value)
			{
				if(it.Value >= 1)
					return true;
			}

			if(argNotice)
				onEmptyStorage.Call();
			
			return false;
		}
		/// <summary>
		/// Pays out every currency whose amount, doubled when argDouble is set, reaches 1, then
		/// zeroes only those entries. For example, 0.6 stays stored normally but pays 1.2 when
		/// doubled. When nothing qualifies, only the clock moves and no events fire.
		/// </summary>
		public static void CollectStorage(bool argDouble = false)
		{
			s_dateLastStorageCollect.SetValue(TimeManager.Now);

			#region collects
			List<CurrencyAmount> addeds = null;
			foreach (var it in s_dicStorageCurrencies.value)
			{
				var amt = it.Value;
				if(argDouble)
					amt *= 2;
				
				if(amt < 1)
					continue;

				var tmp = new CurrencyAmount(it.Key, amt);
				NUserManager.AddMoney(tmp, "저장소재화수령");

				if(addeds == null)
					addeds = new List<CurrencyAmount>();
				addeds.Add(tmp);
			}
			#endregion

			if(addeds == null)
				return;

			// Collected currencies leave the full list; listeners hear about it only if one was
			// actually removed.
			bool b_full = false;
			foreach (var it in addeds)
			{
				s_dicStorageCurrencies.value[it.type] = 0;
				b_full |= s_lstFullStorages.Remove(it.type);
			}
			s_dicStorageCurrencies.SaveLocal();
			s_dateLastStorageCollect.SetValue(TimeManager.Now);

			onCollectStorage.Call(addeds, argDouble);
			if(b_full)
				onFullStorages.Call(s_lstFullStorages);
		}

		/// <summary>
		/// Returns false when the storage is at its last table level, its capacity already meets
		/// the income-based limit, the level row is missing, or gold is short. Only the first two
		/// cases fire onStorageLevelUpFailed.
		/// </summary>
		public static bool ReqStorageLevelUp(CURRENCY argType)
		{
			var user = GetUserStorage(argType);
			if(user == null)
				return false;

			if(NStorageData.GetMaxStorage(argType, user.level + 1) <= 0)
			{
				onStorageLevelUpFailed.Call(STORAGE_LEVELUP_ERROR.MAX_LEVEL);
				return false;
			}

			// The price and current capacity come from the row of the current level, not the next
			// one.
			var data = NStorageData.GetTableData(user.level);
			if(data == null)
				return false;

			var limit = GetStorageCapacityLimit(argType);
			if(data.GetMaxStorage(argType) >= limit)
			{
				onStorageLevelUpFailed.Call(STORAGE_LEVELUP_ERROR.CAPACITY_LIMIT);
				return false;
			}

			var price = data.GetLevelUpPrice(argType);
			if(!NUserManager.HasEnoughMoney(CURRENCY.GOLD, price))
				return false;

			NUserManager.ApplyPrice(CURRENCY.GOLD, price, "저장소업그레이드_"+argType);
			user.LevelUp();
			s_dicUserStorages.SaveLocal();

			// The raised maximum means a full storage can accept income again.
			if(s_lstFullStorages.Remove(argType))
				onFullStorages.Call(s_lstFullStorages);

			return true;
		}

		/// <summary>
		/// For example, an income of 5 per tick gives a limit of 1800, so a storage cannot be
		/// upgraded past holding six hours of income.
		/// </summary>
		public static double GetStorageCapacityLimit(CURRENCY argType)
		{
			return GetConquestIncome(argType) * STORAGE_MAX_CAPACITY_MINUTES;
		}

		/// <summary>
		/// Counts whole ticks in the elapsed seconds, truncating: 59 gives 0 and 150 gives 2.
		/// </summary>
		static int GetConquestIncomeCount(float argPastTime)
		{
			if(argPastTime < CONQUEST_INCOME_INTERVAL)
				return 0;

			return (int)(argPastTime / CONQUEST_INCOME_INTERVAL);
		}
		/// <summary>
		/// Fills the reused list with each positive income times the tick count, skipping
		/// currencies whose storage is full; a null list is left untouched.
		/// </summary>
		static void GetConquestIncomes(ref List<CurrencyAmount> argIncomeList, int argIncomeCount)
		{
			if(argIncomeList == null)
				return;

			argIncomeList.Clear();
			foreach (var it in s_dicTotalIncomes)
			{
				if(s_lstFullStorages.Contains(it.Key))
					continue;
				else if(it.Value <= 0)
					continue;

				argIncomeList.Add(new CurrencyAmount(it.Key, it.Value * argIncomeCount));
			}
		}

		// 수입/출납 처리
		void StartIncome()
		{
			// Setting this clock enables UpdateIncome, which ignores a value of 0 or less.
			m_fLastIncomeTime = Time.realtimeSinceStartup;
		}
		/// <summary>
		/// Skips while unfocused, before StartIncome, or while a carriage is travelling. The clock
		/// only advances by the ticks it credits, so time passed during those pauses is counted
		/// later. For example, last 100 and now 250 gives 2 ticks and moves last to 220, leaving 30
		/// seconds toward the next tick.
		/// </summary>
		void UpdateIncome()
		{
			if(!Application.isFocused)
				return;

			if(m_fLastIncomeTime <= 0)
				return;

			if(m_coActionIncomeCarriage != null)
				return;
			
			var diff = Time.realtimeSinceStartup - m_fLastIncomeTime;
			var cnt = GetConquestIncomeCount(diff);
			if(cnt <= 0)
				return;

			m_fLastIncomeTime += CONQUEST_INCOME_INTERVAL * cnt;

			GetConquestIncomes(ref m_lstCarriageIncomes, cnt);
			if(m_lstCarriageIncomes.Count <= 0)
			{
				// When nothing can be delivered because storages are full, listeners still receive
				// the empty list while any storage is full.
				if(s_lstFullStorages.Count > 0)
					onConquestStorage.Call(m_lstCarriageIncomes);
				
				return;
			}

			// The shared list is passed directly; it stays intact until the coroutine deposits it,
			// because further UpdateIncome ticks wait for m_coActionIncomeCarriage to clear.
			m_coActionIncomeCarriage = StartCoroutine(CoActionIncomeCarriage(m_lstCarriageIncomes));
		}
		float m_fLastIncomeTime = 0f;
		Coroutine m_coActionIncomeCarriage = null;
		/// <summary>
		/// Spawns a pooled carriage at a random enemy position, moves it to the castle, returns it
		/// to the pool and then deposits the income. The deposit happens even when the carriage or
		/// castle is missing, and clearing the handle last lets UpdateIncome run again.
		/// </summary>
		IEnumerator CoActionIncomeCarriage(List<CurrencyAmount> argIncomes)
		{
			SpawnRequest arg = new SpawnRequest() { CategoryType = ResourceCategoryType.Map, Name = "ConquestIncome" };
			yield return NPoolManager.ProcessSpawn(arg);
			var tfCarriage = arg.Result;
			if(tfCarriage != null && PlayScene.castle != null)
			{
				tfCarriage.position = NMapSettings.ReqGetEnemyRandomPosition();
				var coMove = tfCarriage.CoMoveFor(PlayScene.castle.transform, 10f);
				yield return coMove;
				NPoolManager.Despawn(arg.CategoryType, tfCarriage);
			}

			AddStorage(argIncomes);
			if(PlayScene.castle != null)
				EffectManager.ShowEffect("conquestIncome", PlayScene.castle.transform.position + new Vector3(0f, 5f, 5f), 3f);
			m_coActionIncomeCarriage = null;
		}
		List<CurrencyAmount> m_lstCarriageIncomes = new List<CurrencyAmount>();
		#endregion

		#region conquest battle
		public const float MAP_CHAGING_DURATION = 1f;

		/// <summary>
		/// Non-null from preparing a conquest battle until it starts; isInBattleReady reads it.
		/// </summary>
		static NConquestData s_battleReadyData = null;
		public static bool isInBattleReady { get { return s_battleReadyData != null; } }

		public static Type<UserDeck, UserDeck> onReadyBattleUnit = new Type<UserDeck, UserDeck>();

		public static UserDeck GetConquestDeck(DECK_TYPE argDeckType)
		{
			switch(argDeckType)
			{
				case DECK_TYPE.HERO:
					return s_deckHeroes.Value;
				case DECK_TYPE.CAPTAIN:
					return s_deckCaptains.Value;
				default:
					return null;
			}
		}

		/// <summary>
		/// Conquest decks saved in player prefs; null until StartConquest first seeds them.
		/// </summary>
		static PrefsData<UserDeck> s_deckHeroes = new PrefsData<UserDeck>("PREFS_CONQUEST_HEROES", null);
		static PrefsData<UserDeck> s_deckCaptains = new PrefsData<UserDeck>("PREFS_CONQUEST_CAPTAINS", null);
		public static ObEncInt GetConquestDeckMaxCount(DECK_TYPE argDeckType)
		{
			switch(argDeckType)
			{
				case DECK_TYPE.HERO:
					return s_iConquestHeroMaxCount.observer;
				case DECK_TYPE.CAPTAIN:
					return s_iConquestCaptainMaxCount.observer;
				default:
					return null;
			}
		}
		/// <summary>
		/// Unlocked slot counts per deck. A value below 1 counts as uninitialised, and
		/// StartConquest replaces it with the table's free-slot count.
		/// </summary>
		static CloudObEncInt s_iConquestHeroMaxCount = new CloudObEncInt("CLOUD_CONQUEST_HERO_MAX_COUNT", PersistenceType.Latest, 0, 0);
		static CloudObEncInt s_iConquestCaptainMaxCount = new CloudObEncInt("CLOUD_CONQUEST_CAPTAIN_MAX_COUNT", PersistenceType.Latest, 0, 0);

		public const int MAX_CONQUEST_HEROES = 20;
		public const int MAX_CONQUEST_CAPTAIN = 5;

		/// <summary>
		/// Replaces the first slot holding the previous unit ID, searching the hero deck before the
		/// captain deck and stopping at the first match, then saves that deck.
		/// </summary>
		static void CorrectConquestDeck(int argNewUnitID, int argPrevUnitID)
		{
			var deck = s_deckHeroes.Value;
			if(deck != null)
			{
				int index = deck.GetMemberIndex(argPrevUnitID);
				if(index >= 0)
				{
					deck.SetMember(index, argNewUnitID);
					s_deckHeroes.Save();
					return;
				}
			}

			deck = s_deckCaptains.Value;
			if(deck != null)
			{
				int index = deck.GetMemberIndex(argPrevUnitID);
				if(index >= 0)
				{
					deck.SetMember(index, argNewUnitID);
					s_deckCaptains.Save();
					return;
				}
			}
		}
		/// <summary>
		/// Rejects indexes at or beyond the unlocked count. The change is not saved here but when
		/// the battle starts.
		/// </summary>
		public static bool ReqSetDeck(DECK_TYPE argDeckType, int argIndex, int argUnitID)
		{
			var deck = GetConquestDeck(argDeckType);
			if(deck == null)
				return false;

			int cnt = GetConquestDeckMaxCount(argDeckType);
			if(argIndex >= cnt)
				return false;

			return deck.SetMember(argIndex, argUnitID);
		}

		/// <summary>
		/// Buys the next slot using the price row for count + 1; with no such row, or too little
		/// money, nothing happens.
		/// </summary>
		public static void ReqLevelUpDeckMaxCount(DECK_TYPE argDeckType)
		{
			int next_cnt = GetConquestDeckMaxCount(argDeckType) + 1;
			NConquestUnitData data = NConquestUnitData.GetTableData(argDeckType, next_cnt);
			if(data == null)
				return;

			// 골드
			var gold = data.buyPrice;
			if(!NUserManager.HasEnoughMoney(gold))
				return;

			// 오픈 구매.
			NUserManager.ApplyPrice(gold);

			switch(argDeckType)
			{
				case DECK_TYPE.HERO:
					s_iConquestHeroMaxCount.SetValue(s_iConquestHeroMaxCount.value + 1);
					break;
				case DECK_TYPE.CAPTAIN:
					s_iConquestCaptainMaxCount.SetValue(s_iConquestCaptainMaxCount.value + 1);
					break;
			}
		}
		/// <summary>
		/// Loads the plunder map for conquest stages and the normal map otherwise, then continues
		/// in StartConquest once loading finishes.
		/// </summary>
		public static void ReqStartConquest(int argConquestID)
		{
			NConquestData conquestData = NConquestData.GetTableData(argConquestID);
			if(conquestData == null)
				return;

			EventEx.On onLoaded = delegate () 
			{
				StartConquest(conquestData);
			};

			if(conquestData.type == STAGE_TYPE.CONQUEST)
				NMapSettings.ReqMapType(MAP_TYPE.PLUNDER, 1f, onLoaded);
			else
				NMapSettings.ReqMapType(MAP_TYPE.NORMAL, 1f, onLoaded);
		}
		/// <summary>
		/// Conquest stages only prepare: they hide tower units, deploy the hero and captain decks
		/// and wait for ReqStartBattle. Other stage types deploy the default units and start at
		/// once.
		/// </summary>
		static void StartConquest(NConquestData argConquestData)
		{
			if(argConquestData == null)
				return;

			if(argConquestData.type == STAGE_TYPE.CONQUEST)
			{
				NUserManager.LoadLobbyCamera();

				NHeroManager.ReqClearUnits(DECK_TYPE.TOWER); // 타워 영웅들이 나오지 않게 가려줍니다.

				// 영웅.
				int hero_max_cnt = s_iConquestHeroMaxCount.value;
				// A stored count below 1 means first use, so the start count becomes the highest
				// free slot position in the unit table.
				if(hero_max_cnt < 1)
				{
					hero_max_cnt = NConquestUnitData.GetStartUnitCount(DECK_TYPE.HERO);
					s_iConquestHeroMaxCount.SetValue(hero_max_cnt);
				}

				var deck_hero = GetConquestDeck(DECK_TYPE.HERO);
				if(deck_hero == null)
				{
					// A new hero deck is seeded from the tower hero deck, packing its non-empty
					// IDs into the front slots until the unlocked count is reached. For example,
					// tower members 7, 0, 9 with 2 slots give 7, 9.
					deck_hero = new UserDeck(-1, DECK_TYPE.HERO, MAX_CONQUEST_HEROES);
					var deck_tower = NHeroManager.GetUserDeck(DECK_TYPE.HERO, true);
					if(deck_tower != null)
					{
						int idx = 0;
						for (int i = 0, max = deck_tower.members.Length; i < max; i++) 
						{
							int id = deck_tower.GetMember(i);
							if(id <= 0)
								continue;
							
							deck_hero.SetMember(idx++, id);
							if(idx >= hero_max_cnt)
								break;
						}
					}

					s_deckHeroes.Value = deck_hero;
				}

				NHeroManager.ReqDeployUnits(deck_hero);

				// 지휘관.
				int cap_max_cnt = s_iConquestCaptainMaxCount.value;
				if(cap_max_cnt < 1)
				{
					cap_max_cnt = NConquestUnitData.GetStartUnitCount(DECK_TYPE.CAPTAIN);
					s_iConquestCaptainMaxCount.SetValue(cap_max_cnt);
				}

				var deck_capt = GetConquestDeck(DECK_TYPE.CAPTAIN);
				if(deck_capt == null)
				{
					// Seeded the same way, bounded by the captain slot count.
					deck_capt = new UserDeck(-1, DECK_TYPE.CAPTAIN, MAX_CONQUEST_CAPTAIN);
					var deck_tower = NHeroManager.GetUserDeck(DECK_TYPE.CAPTAIN, true);
					if(deck_tower != null)
					{
						int idx = 0;
						for (int i = 0, max = deck_tower.members.Length; i < max; i++) 
						{
							int id = deck_tower.GetMember(i);
							if(id <= 0)
								continue;
							
							deck_capt.SetMember(idx++, id);
							if(idx >= cap_max_cnt)
								break;
						}
					}

					s_deckCaptains.Value = deck_capt;
				}

				NHeroManager.ReqDeployUnits(deck_capt);

				// Set only after both decks are deployed, so OnDeckChanged starts redeploying from
				// here on.
				s_battleReadyData = argConquestData;
				onReadyBattleUnit.Call(deck_hero, deck_capt);
			}
			else
			{
				NHeroManager.ReqDeployUnits();
				NGameController.StartStage(argConquestData, argConquestData.battleLevel);
			}
		}

		/// <summary>
		/// Does nothing unless StartConquest prepared a conquest. Otherwise it starts the stage,
		/// saves both decks with any edits made meanwhile, and clears the ready state.
		/// </summary>
		public static void ReqStartBattle()
		{
			if(s_battleReadyData == null)
				return;

			NGameController.StartStage(s_battleReadyData, s_battleReadyData.battleLevel);

			s_deckHeroes.Save();
			s_deckCaptains.Save();

			s_battleReadyData = null;
		}
		#endregion
	}

	/// <summary>
	/// Level of one currency's storage, persisted through the cloud dictionary. It starts at 1, and
	/// its capacity comes from NStorageData for the current level.
	/// </summary>
	[Serializable]
	public class UserStorage
	{
		public static Type<UserStorage> onLevelUp = new Type<UserStorage>();

		CURRENCY m_eCurrency;
		int m_iLevel;
		public UserStorage(CURRENCY argType)
		{
			m_eCurrency = argType;
			m_iLevel = 1;
		}
		public CURRENCY type { get { return m_eCurrency; } }
		public int level { get { return m_iLevel; } }

		public void LevelUp()
		{
			m_iLevel++;
			onLevelUp.Call(this);
		}

		public double GetMaxStorage()
		{
			return NStorageData.GetMaxStorage(type, level);
		}
	}

	/// <summary>
	/// Rows of the conquest slot table, one per deck position with its deck type and purchase
	/// price.
	/// </summary>
	public class NConquestUnitData : TableBaseId<int, NConquestUnitData>
	{
		#region table
		int Key;
		int DeckType;
		int DeckPosNum;
		int BuyPriceType;
		double BuyPrice;

		static Dictionary<DECK_TYPE, int> s_dicUnitMaxCount = new Dictionary<DECK_TYPE, int>();
		/// <summary>
		/// Loads the table once and records the highest position per deck type for GetMaxUnitCount.
		/// </summary>
		static NConquestUnitData()
		{
			LoadTable("tables/ConquestUnitTable.json");
			foreach (var it in Table.Values)
			{
				int prev = 0;
				s_dicUnitMaxCount.TryGetValue(it.deckType, out prev);
				if(it.deckPosNumber > prev)
					s_dicUnitMaxCount[it.deckType] = it.deckPosNumber;
			}
		}

		public DECK_TYPE deckType 
		{ 
			get 
			{ 
				// Table value 1 maps to hero and 2 to captain; anything else is NONE.
				if(DeckType == 1)
					return DECK_TYPE.HERO;
				else if(DeckType == 2)
					return DECK_TYPE.CAPTAIN;

				return DECK_TYPE.NONE; 
			} 
		}

		public int deckPosNumber { get { return DeckPosNum; } }
		public CurrencyAmount buyPrice { get { return new CurrencyAmount((CURRENCY)BuyPriceType, BuyPrice); } }

		/// <summary>
		/// Rows priced at zero are the slots available from the start.
		/// </summary>
		public bool isFree { get { return BuyPrice == 0; } }
		#endregion

		public override int Id { get { return Key; } }
		public static IDictionary<int, NConquestUnitData> Table { get { return s_table; } }

		public static int GetMaxUnitCount(DECK_TYPE argDeckType)
		{
			int cnt = 0;
			s_dicUnitMaxCount.TryGetValue(argDeckType, out cnt);
			return cnt;
		}
		/// <summary>
		/// Highest position among free rows of the type; for example, free rows at 1, 2 and 3 give
		/// 3, and the result is 0 when none are free.
		/// </summary>
		public static int GetStartUnitCount(DECK_TYPE argDeckType)
		{
			int cnt = 0;
			foreach (var it in Table.Values)
			{
				if(it.deckType != argDeckType)
					continue;
				else if(!it.isFree)
					continue;

				if(cnt < it.deckPosNumber)
					cnt = it.deckPosNumber;
			}
			return cnt;
		}
		/// <summary>
		/// Linear scan returning the first row matching both type and position, or null.
		/// </summary>
		public static NConquestUnitData GetTableData(DECK_TYPE argDeckType, int argDeckPosNum)
		{
			foreach (var it in Table.Values)
			{
				if(it.deckType != argDeckType)
					continue;
				else if(it.deckPosNumber != argDeckPosNum)
					continue;

				return it;
			}
			return null;
		}

		/// <summary>
		/// Returns CurrencyAmount.empty when no row matches.
		/// </summary>
		public static CurrencyAmount GetBuyPrice(DECK_TYPE argDeckType, int argDeckPosNum)
		{
			var tableData = GetTableData(argDeckType, argDeckPosNum);
			if(tableData == null)
				return CurrencyAmount.empty;

			return tableData.buyPrice;
		}
	}
}
