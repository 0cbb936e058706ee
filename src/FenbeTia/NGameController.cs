/*
 * Runs the battle clock and keeps a registry of live units, as a single MonoBehaviour that its own
 * static constructor creates and keeps across scene loads. FixedUpdate advances GameControlTick
 * only while the state is BattleStarted and the game is not paused; helpers convert between
 * seconds and ticks, and coroutines wait on that tick. Spawn and despawn events keep UnitMap and
 * the per-side lists in step for the Find queries. Stages begin through a map-change request that
 * calls StartStage. Clear or fail then pays the collected drop gold and sets BattleFinished, and
 * exit returns the state to BattleReady.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ObvaTro;
using UnityEngine;

namespace FenbeTia
{
	public class NGameController : MonoBehaviour
	{
		/// <summary>
		/// Same value as GameRule.FixedDeltaTime. Awake installs it as Unity's fixed step, and it
		/// also serves as the execution delay that the scheduling helpers add.
		/// </summary>
		private const float FixedDeltaTime = 0.333333333f / 10;
		private static readonly float s_fGameTickDelayTime = FixedDeltaTime;

		public const float MAP_CHAGING_DURATION = 1f;

		public static int OneSecondsTickCount = 0;
		protected static   bool GamePaused = false;

		/// <summary>
		/// Maps each spawned unit by Id and is changed only by OnUnitSpawned and OnUnitDespawned.
		/// LeftUnitList and RightUnitList hold the same units split by side; a unit on any other
		/// side appears only in this map.
		/// </summary>
		protected static readonly Dictionary<int, NUnitObject> UnitMap = new Dictionary<int, NUnitObject>();
		protected static readonly List<NUnitObject> LeftUnitList = new List<NUnitObject>();
		protected static readonly List<NUnitObject> RightUnitList = new List<NUnitObject>();

		public static EventEx.Type<GameState> onGameState;
		public static EventEx.Type onBattleFinished;

		public static EventEx.Type<IStageData, int> onStartStage;
		public static EventEx.Type<IStageData> onExitStage;
		public static EventEx.Type<IStageData, double> onStageFailed;
		public static EventEx.Type<IStageData, double> onStageCleared;

		//Singleton
		public static NGameController Instance { get; private set; }

		/// <summary>
		/// Creates the controller object the first time the type is used and keeps it across scene
		/// loads. The component's Awake sets Instance; this constructor does not.
		/// </summary>
		static NGameController()
		{
			if (Instance == null)
			{
				GameObject go = new GameObject("GameController", typeof(NGameController));
				UnityEngine.Object.DontDestroyOnLoad(go);
			}
		}

		public static float GameTickDelayTime { get { return s_fGameTickDelayTime; } }
        public static int GameControlTick { get; protected set; }
        public static int PlayTimeSeconds { get; protected set; }

        public static float PlayTime
        {
            get { return NGameController.GameControlTick * Time.fixedDeltaTime; }
        }

        public virtual bool IsGamePaused
        {
            get { return GamePaused; }
        }

        public static bool isGamePaused
        {
            // Defers to the overridable instance property when a controller exists, so a subclass
            // can supply its own pause rule. With no instance, it falls back to the shared flag.
            get { return Instance == null ? GamePaused : Instance.IsGamePaused; }
        }

		/// <summary>
		/// Any side other than PlayerLeft, including None, gets the right list. The method returns
		/// the live list field itself, not a copy.
		/// </summary>
		public static List<NUnitObject> GetUnitList(TeamSide targetSide)
		{
			if (targetSide == TeamSide.PlayerLeft)
				return LeftUnitList;

			return RightUnitList;
		}

        void Awake() 
        {
            Instance = this;

			InitGameControlTick(FixedDeltaTime);

			PlayScene.onSceneReady.Add(OnSceneReady);
			NUnitObject.onSpawned.Add(OnUnitSpawned);
			NUnitObject.onDespawned.Add(OnUnitDespawned);
			NUnitCastle.onCastleDestroyed.Add(OnCastleDestroyed);
		}

		void OnDestroy()
		{
			Instance = null;

			PlayScene.onSceneReady.Delete(OnSceneReady);
			NUnitObject.onSpawned.Delete(OnUnitSpawned);
			NUnitObject.onDespawned.Delete(OnUnitDespawned);
			NUnitCastle.onCastleDestroyed.Delete(OnCastleDestroyed);
		}

        void FixedUpdate()
        {
            // The clock advances only while the state is BattleStarted and the game is not paused.
            // ReqStageFail and ReqStageClear set BattleFinished, which stops GameControlTick here.
            if (IsBattleStarted == false || IsBattleFinished)
            {
                return;
            }

            if (IsGamePaused)
            {
                return;
            }

            // Post-increment: the handler receives the tick before it advances, so the first call
            // after StartStage gets 0.
            OnFixedUpdate(GameControlTick++);
        }

        protected void InitGameControlTick(float fixedDeltaTime)
        {
            Time.fixedDeltaTime = fixedDeltaTime;
            GameControlTick = 0;
            // Rounded, so a quotient just under 30 gives 30. OnFixedUpdate divides by
            // this value, so it must be set before the first tick.
            OneSecondsTickCount = Mathf.RoundToInt(1.0f / Time.fixedDeltaTime);
        }

		public static int GetGameControlTick(float timeAfter)
		{
			// Gives the tick that lies timeAfter seconds from now. The division is truncated
			// toward zero, so any leftover part of a tick is dropped rather than rounded.
			return GameControlTick + (int)(timeAfter / Time.fixedDeltaTime);
		}

		public static int GetExecutionGameControlTick(float timeAfter)
		{
			// Adds the execution delay, one step long, before converting. A request made now
			// therefore lands about one tick later instead of on the current tick.
			float delayedTime = timeAfter + GameTickDelayTime;
			return GameControlTick + (int)(delayedTime / Time.fixedDeltaTime);
		}

		public static int GetExecutionGameControlTick()
		{
			return GameControlTick + (int)(GameTickDelayTime / Time.fixedDeltaTime);
		}

		public static float GetTimeFromTick(int argTick)
		{
			return ((float)argTick) * Time.fixedDeltaTime;
		}

		public virtual void OnFixedUpdate(int gameControlTick)
		{
			if (IsBattleFinished)
			{
				return;
			}

			// Runs once per second's worth of ticks. At 30 ticks per second, tick 0 reports 0 and
			// leaves the counter at 0, tick 30 reports 0 then sets it to 1, and tick 60 reports 1
			// then sets it to 2.
			if (gameControlTick % OneSecondsTickCount == 0)
			{
				OnPlayTimeEachSecond(NGameController.PlayTimeSeconds);

				if (gameControlTick > 0)
				{
					NGameController.PlayTimeSeconds++;
				}
			}
		}

		public void OnPlayTimeEachSecond(int playTimeSeconds)
		{
		}


        public static NUnitObject FindUnit(int id)
        {
            NUnitObject unit;
			return UnitMap.TryGetValue(id, out unit) ? unit : null;
		}

		public static void FindUnits_op(int[] ids, List<NUnitObject> units)
		{
			// Clears the caller's list first, so no results from an earlier query survive. A null
			// ids array leaves the list empty, and ids that match no unit are skipped.
			units.Clear();

			if (ids == null)
				return;

			for (int i = 0; i < ids.Length; ++i)
			{
				NUnitObject unit = FindUnit(ids[i]);
				if (unit != null)
					units.Add(unit);
			}
		}

		public static NUnitObject[] FindUnits(int[] ids)
		{
			if (ids == null)
				return null;

			NUnitObject[] units =
				(from id in ids
				 select FindUnit(id) into u
				 where u != null
				 select u).ToArray();

			// Returns null both for null input and when no id resolves, never an empty array.
			return units.Any() ? units : null;
		}

		/// <summary>
		/// Unlike the other _op queries, this one does not clear aliveUnitList and appends to
		/// whatever it already holds. Sides other than PlayerLeft and PlayerRight add nothing.
		/// </summary>
		public static void FindAliveAndTargetableUnits_op(List<NUnitObject> aliveUnitList, TeamSide teamSide, UnitObjectTypeFlag targetObjectTypeFlag)
		{
			List<NUnitObject> unitList = null;

			switch (teamSide)
			{
			case TeamSide.PlayerLeft:
				unitList = LeftUnitList;
				break;

			case TeamSide.PlayerRight:
				unitList = RightUnitList;
				break;
			}

            if (unitList == null)
            {
                return;
            }

            for (int i = 0, n = unitList.Count; i < n; ++i) {
                NUnitObject u = unitList[i];
                if (u.IsDeadOrDespawned == false && u.UnitObjectType.IsBelongTo(targetObjectTypeFlag) &&
                    u.IsTargetable)
                    aliveUnitList.Add(u);
            }

        }

        public static void FindAliveUnits_op(List<NUnitObject> aliveUnitList, TeamSide teamSide, UnitObjectTypeFlag targetObjectTypeFlag)
		{
			aliveUnitList.Clear();

			List<NUnitObject> unitList = null;

			switch (teamSide)
			{
				case TeamSide.PlayerLeft:
					unitList = LeftUnitList;
					break;

				case TeamSide.PlayerRight:
					unitList = RightUnitList;
					break;
			}

            if (unitList == null) {
                return;
            }

            for (int i = 0, n = unitList.Count; i < n; ++i)
            {
                NUnitObject u = unitList[i];
                if (u.IsDeadOrDespawned == false && u.UnitObjectType.IsBelongTo(targetObjectTypeFlag))
                    aliveUnitList.Add(u);
            }
        }

        public static IList<NUnitObject> FindAliveUnits(TeamSide teamSide, UnitObjectTypeFlag targetObjectTypeFlag)
        {
            // Scans the whole UnitMap rather than a side list and builds a new list on each call.
            // An empty result is returned as null.
            var units = UnitMap.Values.Where(u => u.TeamSide == teamSide
                && u.IsDeadOrDespawned == false
                && u.UnitObjectType.IsBelongTo(targetObjectTypeFlag))
                .ToList();

            return units.Any() ? units : null;
        }

        public static void FindTargetableUnits_op(List<NUnitObject> targetableUnitList, TeamSide teamSide, UnitObjectTypeFlag targetObjectTypeFlag, int excludeId = -1)
		{
			targetableUnitList.Clear();

			List<NUnitObject> unitList = null;

			switch (teamSide)
			{
				case TeamSide.PlayerLeft:
					unitList = LeftUnitList;
					break;

				case TeamSide.PlayerRight:
					unitList = RightUnitList;
					break;
			} 

            if (unitList == null)
            {
                return;
            }

            for (int i = 0, n = unitList.Count; i < n; ++i)
            {
                NUnitObject u = unitList[i];
                // Skips units that are dead or despawned, untargetable or hidden, and the unit
                // whose Id equals excludeId. The default of -1 excludes nothing unless some unit
                // has that Id.
                if (u.IsDeadOrDespawned == false && u.IsTargetable && !u.IsHidden &&
                    u.Id != excludeId && u.UnitObjectType.IsBelongTo(targetObjectTypeFlag))
                    targetableUnitList.Add(u);
            }
        }

        public static IList<NUnitObject> FindTargetableUnits(TeamSide teamSide, UnitObjectTypeFlag targetObjectTypeFlag, int excludeId = -1)
		{
			var units = UnitMap.Values.Where(u => u.TeamSide == teamSide
					&& u.IsDeadOrDespawned == false && u.IsTargetable && !u.IsHidden && u.Id != excludeId
					&& u.UnitObjectType.IsBelongTo(targetObjectTypeFlag))
				.ToList();

			return units.Any() ? units : null;
		}

		public static NUnitObject FindTargetableUnit(TeamSide teamSide, UnitObjectTypeFlag targetObjectTypeFlag, int excludeId = -1)
		{
            // Returns the first match in the dictionary's enumeration order. Dictionary does not
            // define that order, so which of several matching units comes back is not fixed.
            foreach (var unit in UnitMap.Values)
            {
                if (unit.TeamSide == teamSide &&
                    unit.UnitObjectType.IsBelongTo(targetObjectTypeFlag) &&
                    unit.Id != excludeId &&
                    unit.IsDeadOrDespawned == false && unit.IsTargetable && !unit.IsHidden)
                {
                    return unit;
                }
            }

            return null;
        }

        public static bool ContainUnit(int id)
        {
			return UnitMap.ContainsKey(id);
		}

		public static IEnumerator ProcessWaitSeconds(float delaySeconds)
		{
			// The end tick is fixed once, at the start. The tick stops while the game is paused or
			// out of battle, so the wait stretches across those periods instead of following real
			// time.
			int endTick = GetGameControlTick(delaySeconds);

			while (GameControlTick < endTick)
			{
				yield return CoroutineUtility.WaitForFixedUpdate;
			}
		}

		public static IEnumerator ProcessWaitEndTick(int endTick)
		{
			while (GameControlTick < endTick)
			{
				yield return CoroutineUtility.WaitForFixedUpdate;
			}
		}

        //
        // GameState
        //
        static GameState s_eGameState = GameState.None;
		public static GameState GameState
		{
			get { return s_eGameState; }
			// Assigning the current value does nothing, so listeners hear only real changes.
			// onGameState fires first, then onBattleFinished when the new state is BattleFinished.
			private set
			{
				if (s_eGameState == value)
					return;

				s_eGameState = value;

				onGameState.Call(s_eGameState);
				if (s_eGameState == GameState.BattleFinished)
					onBattleFinished.Call();
			}
		}

		public static bool IsBattleStarted { get { return GameState == GameState.BattleStarted; } }
		public static bool IsBattleFinished { get { return GameState == GameState.BattleFinished; } }
		public static bool IsOutOfBattle { get { return IsBattleStarted == false; } }

		//
		// Stage
		//
		static IStageData s_curStageData = null;
		public static IStageData currentStage
		{
			get { return s_curStageData; }
		}

		public static bool isNormalStage
		{
			get { return currentStage is Stage; }
		}

		/// <summary>
		/// Gold collected during the current stage through AddDropGold. It is set to zero when a
		/// stage starts, and paid out then reset when the stage is cleared or failed.
		/// </summary>
		static ObvaTro.EncryptType.EncDouble s_stageDropGold = default(ObvaTro.EncryptType.EncDouble);

		public static void ReqStartWave()
		{
			// Nothing starts here: StartWave is passed as the callback of the map switch, with
			// MAP_CHAGING_DURATION as the duration argument.
			NMapSettings.ReqMapType(MAP_TYPE.NORMAL, MAP_CHAGING_DURATION, StartWave);
		}

		static void StartWave()
		{
            NHeroManager.ReqDeployUnits();
            int waveNo = (int)NUserManager.currentStage;
			Stage stage = Stage.GetStage(waveNo);
			NUserManager.StartStage();
			StartStage(stage, waveNo);
		}

		public static void StartStage(IStageData argStageData, int argStageNo)
		{
			if (argStageData == null)
			{
				DebugEmpty.LogErrorFormat("NGameController.StartStage(null, {0}) is failed - stage is null", argStageNo);
				return;
			}

			// A null stage has already logged and returned with nothing changed. The tick and
			// second counters are reset after BattleStarted is set, so the first FixedUpdate
			// counts from 0.
			NGameController.s_curStageData = argStageData;
			NGameController.s_stageDropGold = 0.0;

			GameState = GameState.BattleStarted;

			GameControlTick = 0;

			PlayTimeSeconds = 0;

            NUserManager.EnterBattle();
            onStartStage.Call(argStageData, argStageNo);
		}

		public static void ReqStageFail()
		{
			// BattleFinished is set first, which stops the clock before the payout. The gold is
			// copied to a local first, so listeners still get the amount after the field is reset.
			GameState = GameState.BattleFinished;

			double dropGold = NGameController.s_stageDropGold;
			if (dropGold > 0.0)
			{
				NUserManager.AddGold(dropGold);
			}
			NGameController.s_stageDropGold = 0.0;

            // Conquest and raid stages report to their own managers by Id; every other stage type
            // goes to NUserManager.
            if (NGameController.s_curStageData is NConquestData)
            {
                NConquestManager.FailedConquest(((NConquestData)(s_curStageData)).Id);
            }
            else if (NGameController.s_curStageData is NRaidData)
            {
                NRaidManager.FailedRaid(((NRaidData)s_curStageData).Id);
            }
            else
            {
                NUserManager.FailedStage();
            }

            NUserManager.RestorePlaySpeed();
            onStageFailed.Call(NGameController.s_curStageData, dropGold);
        }



		public static void ReqStageClear()
		{
			GameState = GameState.BattleFinished;

			double dropGold = NGameController.s_stageDropGold;
			if (dropGold > 0.0)
			{
				NUserManager.AddGold(dropGold);
			}
			NGameController.s_stageDropGold = 0.0;

		    if (NGameController.s_curStageData is NConquestData)
		    {
                NConquestManager.ClearConquest(((NConquestData)(s_curStageData)).Id);
            }
            else if (NGameController.s_curStageData is NRaidData)
            {
                NRaidManager.ClearRaid(((NRaidData)s_curStageData).Id);
            }
            else if (NGameController.s_curStageData is NDungeonStageData)
            {
                NDungeonManager.ClearDungeon((NDungeonStageData) s_curStageData);
            }
            else
            {
                NUserManager.ClearStage();
            }
            NUserManager.RestorePlaySpeed();
            onStageCleared.Call(NGameController.s_curStageData, dropGold);
			
		}

		public static void ReqExitStage()
		{
			NMapSettings.ReqMapType(MAP_TYPE.NORMAL, MAP_CHAGING_DURATION, ExitStage);
		}

		static void ExitStage()
		{
            NHeroManager.ClearCaptains();
            NHeroManager.ReqDeployUnits();

			GameState = GameState.BattleReady;

            NUserManager.ExitBattle();
            onExitStage.Call(NGameController.s_curStageData);
            NGameController.s_curStageData = null;
		}

		public static void ReqNextStage()
		{
			// Both calls only request map switches. When ExitStage and StartWave actually run, and
			// in which order, is decided by NMapSettings.ReqMapType.
			ReqExitStage();
			ReqStartWave();
		}




		public static void AddDropGold(double argAmount)
		{
			NGameController.s_stageDropGold += argAmount;
		}

		void OnSceneReady()
		{
			GameState = GameState.BattleReady;
		}

		static int _lastUnitObjId = 0;

		public static int AllocateUnitObjectId()
		{
			return ++_lastUnitObjId;
		}

		void OnUnitSpawned(NUnitObject argSpawned)
		{
			if (argSpawned != null)
			{
				UnitMap[argSpawned.Id] = argSpawned;

				switch (argSpawned.TeamSide)
				{
					case TeamSide.PlayerLeft:
						LeftUnitList.Add(argSpawned);
						break;

					case TeamSide.PlayerRight:
						RightUnitList.Add(argSpawned);
						break;
				}
			}
		}

		void OnUnitDespawned(NUnitObject argDespawned, bool argDespawnedBySkill)
		{
			if (argDespawned != null)
			{
				UnitMap.Remove(argDespawned.Id);

				switch (argDespawned.TeamSide)
				{
					case TeamSide.PlayerLeft:
						LeftUnitList.Remove(argDespawned);
						break;

					case TeamSide.PlayerRight:
						RightUnitList.Remove(argDespawned);
						break;
				}
			}
		}

		void OnCastleDestroyed(NUnitCastle argCastle)
		{
			ReqStageFail();
		}

		static System.Random _inGameRandom;

		public static void SetRandomSeed(int randomSeed)
		{
			// Seeding with the same value makes GetRandomIndex return the same sequence. This must
			// run before GetRandomIndex, which has no generator until then.
			_inGameRandom = new System.Random(randomSeed);
		}

		public static int GetRandomIndex(int length)
		{
			// The result lies between 0 and length minus 1. System.Random returns 0 when length is
			// 0 and throws when length is negative.
			return _inGameRandom.Next(length);
		}
        
		public static void ReqStartRaid(NRaidData argRaidData)
		{
			if (argRaidData == null)
			{
				return;
			}

			NMapSettings.ReqMapType(MAP_TYPE.NORMAL, MAP_CHAGING_DURATION, () => StartRaid(argRaidData));
		}

		private static void StartRaid(NRaidData argRaidData)
		{
            NHeroManager.ReqDeployUnits();
            if (argRaidData == null)
			{
				return;
			}

			// The raid's battleLevel is passed as the stage number. Units are deployed before the
			// null check.
			StartStage(argRaidData, argRaidData.battleLevel);
		}
	}
}
