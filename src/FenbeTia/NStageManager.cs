/*
 * Drives enemy spawning for a stage. It sizes unit pools from the stage's spawn tables, builds a
 * queue of spawn entries in tick order when a stage starts, and releases due entries each
 * FixedUpdate while a battle runs. StartSpawn picks the behaviour for each stage type by
 * installing handlers into the EventEx slots, which FixedUpdate and the unit event callbacks then
 * call. Normal stages play the queue once. Raid and conquest stages spawn bosses first, then cycle
 * mob entries until every tracked boss has died. The stage is reported cleared once the queue and
 * the right-side unit dictionary are both empty.
 */
using System.Collections.Generic;
using UnityEngine;
using ObvaTro;
using ObvaTro.ObservableType;

namespace FenbeTia
{
	public class NStageManager : CachedMonoBehaviour
	{
		
		/// <summary>
		/// Delay before the first scheduled spawn, converted to ticks by GetGameControlTick.
		/// Conquest stages add it after the boss schedule instead of before it.
		/// </summary>
		[SerializeField] private float m_fSpawnStartDelay = 1f;

		/// <summary>
		/// Collects every spawn entry for one unit ID, so that unit's pool is sized once per stage.
		/// </summary>
		public class PreloadingInfo
		{
			private const int PRELOADING_MULTIPLIER = 3;
			
			private int m_iUnitID;
			public int unitID { get { return m_iUnitID; } }

			private int m_iMaxSpawnAtOnce;
			private int m_iTotalSpawnCount;
			
			/// <summary>
			/// For entries of 2, 5 and 3 units, the largest is 5 and the total 10, giving min(15,
			/// 10) = 10. Eight entries of 2 give min(6, 16) = 6.
			/// </summary>
			public int preloadingCount
			{
				get
				{
					// 두 개 중에 작은 값으로
					return Mathf.Min(m_iMaxSpawnAtOnce * PRELOADING_MULTIPLIER, m_iTotalSpawnCount);
				}
			}
			
			public PreloadingInfo(int argUnitID)
			{
				m_iUnitID = argUnitID;
			}

			public void AddSpawn(int argCount)
			{
				// 최대 몇개 까지 한 번에 스폰 되는지 확인
				if( m_iMaxSpawnAtOnce < argCount )
					m_iMaxSpawnAtOnce = argCount;

				m_iTotalSpawnCount += argCount;
			}
		}

		private Dictionary<int, PreloadingInfo> m_dicPreloadingInfo = new Dictionary<int, PreloadingInfo>();

		#region Normal Archer

		/// <summary>
		/// One queued spawn: an absolute game tick, a unit ID and how many units to place together.
		/// Because it is a struct, Peek returns a copy, and SetSpawnTick changes only that copy
		/// before it is re-enqueued.
		/// </summary>
		public struct SpawnSchedule
		{
			private int m_iTickSpawn;
			public int tick { get { return m_iTickSpawn; } }
			private int m_iUnitID;
			public int unitID { get { return m_iUnitID; } }
			private int m_iUnitAmount;
			public int unitAmount { get { return m_iUnitAmount; } }

			public SpawnSchedule(int argTick, int argUnitID, int argUnitAmount)
			{
				m_iTickSpawn = argTick;
				m_iUnitID = argUnitID;
				m_iUnitAmount = argUnitAmount;
			}
			
			/// <summary>
			/// An entry scheduled for tick 100 is due at tick 100 and at every later tick.
			/// </summary>
			public bool IsOverSpawnTick(int argTick)
			{
				if (argTick < this.tick)
					return false;
				
				return true;
			}

			public void SetSpawnTick(int argTick)
			{
				m_iTickSpawn = argTick;
			}
		}

		private Queue<SpawnSchedule> m_queueSpawns = new Queue<SpawnSchedule>();

		/// <summary>
		/// Live units keyed by unit Id. Left holds PlayerLeft units and right holds every other
		/// side. Only the right dictionary counts toward the clear check.
		/// </summary>
		private Dictionary<int, NUnitObject> m_dicSpawnedRightUnits = new Dictionary<int, NUnitObject>();
		private Dictionary<int, NUnitObject> m_dicSpawnedLeftUnits = new Dictionary<int, NUnitObject>();
		#endregion
		
		#region Raid
		/// <summary>
		/// Exposed through stageTickLength. Normal stages set it to the tick after the boss
		/// schedule; raid and conquest stages leave it at 0.
		/// </summary>
		private static ObInt s_iEndTick = new ObInt(0);
		
		private int m_iRepeatCount = 1;
		#endregion
		
		private int m_iStageNo;
		private IStageData m_stageData;
		/// <summary>
		/// Handler slots filled by StartSpawn for each stage type and called from FixedUpdate, the
		/// spawn updaters, DespawnUnit and the unit event callbacks.
		/// </summary>
		private EventEx.TypeCheck<bool> m_checkClear = new EventEx.TypeCheck<bool>();
		private EventEx.Type<int> m_spawnUpdater = new EventEx.Type<int>();

		private EventEx.Type<NUnitObject, bool> m_despawnUnitProcess = new EventEx.Type<NUnitObject, bool>();
		private EventEx.Type<NUnitObject> m_deadUnitProcess = new EventEx.Type<NUnitObject>();
		
		private void PreloadStageMobs(IStageData argStage)
		{
			if( argStage == null ) return;
			
			m_dicPreloadingInfo.Clear();
			
			// Mobs and bosses are merged, so a unit ID used in both lists gets one pool sized from
			// all of its entries.
			PreloadUnits(argStage.spawnNames, ref m_dicPreloadingInfo);
			PreloadUnits(argStage.spawnBossNames, ref m_dicPreloadingInfo);
			
			var it = m_dicPreloadingInfo.Values.GetEnumerator();
			while( it.MoveNext() )
			{
				if (it.Current == null)
					continue;

				// 최대 스폰 수만큼 유지
				NPoolManager.PreloadPool(ResourceCategoryType.Character,
					it.Current.unitID.ToString(),
					it.Current.preloadingCount);
			}
		}

		private void PreloadUnits(IEnumerable<string> argSpawnNames, ref Dictionary<int, PreloadingInfo> argInfo)
		{
			if( argSpawnNames == null ) return;
			
			var it = argSpawnNames.GetEnumerator();
			while( it.MoveNext())
			{
				// Names with no table entry come back as null and are ignored by PreloadUnit.
				PreloadUnit(Spawn.GetTableData(it.Current), ref argInfo);
			}
		}

		private void PreloadUnit(Spawn argSpawn, ref Dictionary<int, PreloadingInfo> argInfo)
		{
			if( argSpawn == null ) return;
			
			PreloadingInfo info = null;
			argInfo.TryGetValue(argSpawn.unitID, out info);

			if (info == null)
			{
				info = new PreloadingInfo(argSpawn.unitID);
				argInfo[argSpawn.unitID] = info;
			}
				
			info.AddSpawn(argSpawn.unitAmount);
		}

		private void OnStartStage(IStageData argStage, int argStageNo)
		{
			if (argStage == null)
				return;

			m_iStageNo = argStageNo;
			m_stageData = argStage;

			StartSpawn(argStage);
		}

		private void OnExitStage(IStageData argStage)
		{
			ClearSpawnedUnits();
		}

		private void OnDespawnUnit(NUnitObject argUnit, bool argBySkill)
		{
			m_despawnUnitProcess.Call(argUnit, argBySkill);
		}

		private void OnSpawnUnitObject(PbSpawnUnitObject argMessage)
		{
			if (argMessage == null)
				return;

			SummonUnit(argMessage.TeamSide,
			argMessage.TableId,
			argMessage.Level,
			argMessage.Position,
			argMessage.Degree,
			argMessage.SkillExecutionInfo);
		}

		private void OnDead(NUnitObject argDeadUnit, NUnitObject argAttackUnit, int argAttackSpell, bool argIsDropExp)
		{
			m_deadUnitProcess.Call(argDeadUnit);
		}

		private void OnStageProgress(ObEncInt argCurrentStage)
		{
			var stage = Stage.GetStage((int)argCurrentStage);

			PreloadStageMobs(stage);

			Resources.UnloadUnusedAssets();
			System.GC.Collect();
		}

		private void OnDestroy()
		{
			// Mirrors the subscriptions made in Start, so the static events stop calling into this
			// component once it is destroyed.
			NGameController.onStartStage.Delete(OnStartStage);
			NGameController.onExitStage.Delete(OnExitStage);
			NUnitObject.onDespawned.Delete(OnDespawnUnit);
			NUnitObject.onDead.Delete(OnDead);
			NPlayMessageProcessor.onSpawnUnitObject.Delete(OnSpawnUnitObject);
			NUserManager.currentStage.DelObserver(OnStageProgress);
		}

		private void Start()
		{
			NGameController.onStartStage.Add(OnStartStage);
			NGameController.onExitStage.Add(OnExitStage);
			NUnitObject.onDespawned.Add(OnDespawnUnit);
			NUnitObject.onDead.Add(OnDead);
			NPlayMessageProcessor.onSpawnUnitObject.Add(OnSpawnUnitObject);
			NUserManager.currentStage.AddObserver(OnStageProgress, true);
		}

		private void FixedUpdate()
		{
			// 게임이 진행중일 때만 처리
			if (NGameController.IsBattleStarted)
			{
				// The stage number is passed as the spawn level, so scheduled enemies spawn at a
				// level equal to the stage number.
				m_spawnUpdater.Call(m_iStageNo);
			}
		}

		public static ObInt stageTickLength { get { return s_iEndTick; } }
		
		#region RAID
		
		private int m_iSpawnIntervalTick;
		private int m_iRaidBossEndTick;
		private int m_iRaidQueueLastTick;
		
		private List<NUnitObject> m_lstRaidBossUnits = new List<NUnitObject>();
		
		private void StartSpawn(IStageData argStage)
		{
			if (argStage == null)
				return;

			// Raid and conquest install the same handlers and differ only in how their schedules
			// are built. Normal stages use UpdateSpawnNormal instead.
			if (argStage.type == STAGE_TYPE.RAID)
			{
				m_checkClear.Set(IsStageClearNormal);
				m_spawnUpdater.Set(UpdateSpawnRaid);
				m_despawnUnitProcess.Set(DespawnUnit);
				m_deadUnitProcess.Set(DeadUnitRaid);
				InitRaidSchedule(argStage);
			}
			else if (argStage.type == STAGE_TYPE.CONQUEST)
			{
				m_checkClear.Set(IsStageClearNormal);
				m_spawnUpdater.Set(UpdateSpawnRaid);
				m_despawnUnitProcess.Set(DespawnUnit);
				m_deadUnitProcess.Set(DeadUnitRaid);
				InitConquestSchedule(argStage);
			}
			else
			{
				m_checkClear.Set(IsStageClearNormal);
				m_spawnUpdater.Set(UpdateSpawnNormal);
				m_despawnUnitProcess.Set(DespawnUnit);
				InitNormalSchedule(argStage);
			}
		}

		private void ClearSpawnedUnits()
		{
			if (m_dicSpawnedRightUnits.Count > 0)
			{
				// Values are copied to an array before OnDespawn runs, so any dictionary removals
				// made while units despawn cannot disturb the loop. Clear afterwards empties the
				// dictionary either way.
				var list = new NUnitObject[m_dicSpawnedRightUnits.Count];
				m_dicSpawnedRightUnits.Values.CopyTo(list, 0);
				for (int i = 0, iend = list.Length; i < iend; i++)
				{
					if( list[i] == null )
						continue;

					// 스킬 강제종료될 때처럼, 무조건 초기화 되도록 검사
					list[i].OnDespawn(false, 0f);
				}
				m_dicSpawnedRightUnits.Clear();
			}

			if (m_dicSpawnedLeftUnits.Count > 0)
			{
				var list = new NUnitObject[m_dicSpawnedLeftUnits.Count];
				m_dicSpawnedLeftUnits.Values.CopyTo(list, 0);
				for (int i = 0, iend = list.Length; i < iend; i++)
				{
					if (list[i] == null)
						continue;
					
					// 스킬 강제종료될 때처럼, 무조건 초기화 되도록 검사
					list[i].OnDespawn(false, 0f);
				}
				m_dicSpawnedLeftUnits.Clear();
			}
		}
		
		/// <summary>
		/// argSpawnNames를 큐에 추가하여, 시간이 지난 후에 소환하도록 스케쥴링 한다.
		/// </summary>
		/// <param name="argStartTick">스폰 큐의 시작 시간</param>
		/// <param name="argSpawnNames">스폰이 실행될 아이템의 이름</param>
		/// <param name="argInterval">스폰간의 간격(초단위)</param>
		/// <param name="argMaxCount">무한 소환 방지, 0 이하이면 제한 없음</param>
		/// <param name="argRepeatStart">반복할 시작점</param>
		/// <param name="argRepeatEnd">반복할 종료점</param>
		/// <returns>마지막 스케쥴 시간</returns>
		private static int AddSchedule(Queue<SpawnSchedule> argQueue,
			int argStartTick,
			string[] argSpawnNames,
			float argInterval,
			int argMaxCount = 0,
			int argRepeatStart = 0,
			int argRepeatEnd = 0)
		{
			if (argQueue == null)
				return argStartTick;

			if (argSpawnNames == null)
				return argStartTick;
			
			var intervalTicks = NGameController.GetGameControlTick(argInterval);
			
			// Trace: with start tick 30, spawn delays of 5 ticks and an interval of 10 ticks, two
			// entries land at 35 and 50, and the method returns 60.
			var end = argStartTick;
			int spawnCount = 0;

			for (int i = 0, iend= argSpawnNames.Length; i < iend; ++i)
			{
				Spawn spawn = Spawn.GetTableData(argSpawnNames[i]);
				if (spawn == null)
					continue;

				end += NGameController.GetGameControlTick(spawn.spawnDelay);
				spawnCount += spawn.unitAmount;

				argQueue.Enqueue(new SpawnSchedule(end, spawn.unitID, spawn.unitAmount));
				end += intervalTicks;

				// With entries of 3, 3 and 3 units and a max of 5, the loop stops after the second
				// entry because 6 ≥ 5.
				if (argMaxCount > 0 && argMaxCount <= spawnCount)
					break;
			}

			// The repeat block runs only when both the max count and the repeat end are positive.
			// It appends the range once, continuing from the current end tick.
			if (argMaxCount > 0 && argRepeatEnd > 0)
			{
				// Repeat bounds are 1-based with an exclusive end. A start of 2 and an end of 4
				// append indexes 1 and 2 again. An end not above the start makes the range stop
				// just before the last name.
				var cycleStart = argRepeatStart - 1;
				var cycleEnd = (argRepeatEnd > argRepeatStart ? argRepeatEnd : argSpawnNames.Length) - 1;

				for (int i = cycleStart; i < cycleEnd; ++i)
				{
					Spawn spawn = Spawn.GetTableData(argSpawnNames[i]);
					if( spawn == null )
						continue;
					
					end += NGameController.GetGameControlTick(spawn.spawnDelay);
					spawnCount += spawn.unitAmount;
					
					argQueue.Enqueue(new SpawnSchedule(end, spawn.unitID, spawn.unitAmount));
					end += intervalTicks;

					if (spawnCount >= argMaxCount)
						break;
				}
			}

			// Returns the tick after the last entry's trailing interval, which callers use as the
			// start of the next schedule.
			return end;
		}

		public void SummonUnit(TeamSide argTeam, int argUnitID, int argLevel, Vector3 argPosition, int argDegree, SkillExecutionInfo argSkillInfo)
		{
			var unitInfo = Unit.GetTableData(argUnitID);
			if (unitInfo == null)
				return;

			// Levels are capped by MaxLvChar when it is positive. A request for level 12 with
			// MaxLvChar 10 spawns at level 10.
			int len = argLevel;
			if (unitInfo.statusData != null)
			{
				// 최대 몇레벨까지 스폰 되는지 체크
				if (unitInfo.statusData.MaxLvChar > 0)
					len = Mathf.Min(unitInfo.statusData.MaxLvChar, len);
			}

			var unitObject = UnitObjectManager.SpawnUnit(unitInfo, argTeam, len, transform);
			if (unitObject == null)
				return;
			
			if (argSkillInfo != null)
			{
				// A summoned guard has its summoner set to the unit found by the skill's caster
				// object ID.
				var guard = unitObject as NUnitGuard;

				if (guard != null)
				{
					guard.SetSummoner(NGameController.FindUnit(argSkillInfo.CasterObjectID));
				}
			}

			AddStageUnit(unitObject);
			
			// 꼭 유닛을 생성하고 나서 위치 지정해줘야한다 (키네마틱 Rigidbody2D때문에)
			unitObject.OnSpawn(argPosition, argTeam.GetForward(), argSkillInfo, argDegree);
		}

		private void AddStageUnit(NUnitObject argUnit)
		{
			if (argUnit == null)
				return;
			
			// Dictionary.Add throws on a duplicate Id. The error is logged and the unit stays
			// untracked, yet SummonUnit still calls OnSpawn on it.
			try
			{
				if (argUnit.TeamSide == TeamSide.PlayerLeft)
					m_dicSpawnedLeftUnits.Add(argUnit.Id, argUnit);
				else
					m_dicSpawnedRightUnits.Add(argUnit.Id, argUnit);
			}
			catch (System.Exception exception)
			{
				DebugEmpty.LogErrorFormat(exception.Message);
			}
		}

		private void DespawnUnit(NUnitObject argUnit, bool argBySkill)
		{
			if( argUnit == null ) return;
			
			// The unit goes back to UnitObjectManager first; the dictionary bookkeeping follows.
			UnitObjectManager.DespawnUnit(argUnit);

			// Only removing a right-side unit during battle runs the clear check. Left-side
			// removals never end the stage.
			if (m_dicSpawnedRightUnits.Remove(argUnit.Id))
			{
				if (NGameController.IsBattleStarted && m_checkClear.Call())
					NGameController.ReqStageClear();
			}
			else
			{
				m_dicSpawnedLeftUnits.Remove(argUnit.Id);
			}
		}

		private bool IsStageClearNormal()
		{
			// 다 끝났으면, 끝낸다
			if (m_queueSpawns.Count <= 0 &&
			    m_dicSpawnedRightUnits.Count <= 0)
				return true;

			return false;
		}

		private void InitNormalSchedule(IStageData argStage)
		{
			if (argStage == null)
				return;

			s_iEndTick.Value = 0;
			m_queueSpawns.Clear();
			
			// Mob entries start after the spawn delay, limited by spawnMaxCount and by the repeat
			// range taken from elements 0 and 1 of spawnRepeat_StartArray. Boss entries follow
			// from the returned tick.
			int nextTick = AddSchedule(m_queueSpawns,
				NGameController.GetGameControlTick(m_fSpawnStartDelay),
				argStage.spawnNames,
				argStage.spawnInterval,
				argStage.spawnMaxCount,
				argStage.spawnRepeat_StartArray.SafeGetAt(0),
				argStage.spawnRepeat_StartArray.SafeGetAt(1));
			s_iEndTick.Value = AddSchedule(m_queueSpawns,
				nextTick,
				argStage.spawnBossNames,
				argStage.spawnInterval);
		}

		private void UpdateSpawnNormal(int argSpawnLevel)
		{
			if (m_queueSpawns == null)
				return;

			// 항상 큐가 시간이 가장 작은값이 맨 앞에 있다
			int currentTick = NGameController.GameControlTick;
			while (m_queueSpawns.Count > 0)
			{
				var peek = m_queueSpawns.Peek();
				// Every entry already due spawns in the same step. The loop stops at the first
				// entry that is not yet due.
				if ( !peek.IsOverSpawnTick(currentTick) )
					return;
				
				// 실제 소환작업 진행
				m_queueSpawns.Dequeue();
				
				// 한베틀에 소환할 인원수에 따라 위치를 정하는 것으로 변경
				var locater = NMapSettings.ReqGetEnemyLocater(peek.unitAmount);

				for (int i = 0; i < peek.unitAmount; ++i)
				{
					var unitObject =
						UnitObjectManager.SpawnUnit(peek.unitID, TeamSide.PlayerRight, argSpawnLevel, transform);
					if ( unitObject == null )
						continue;

					try
					{
						// A duplicate Id is logged and that unit is skipped without OnSpawn.
						m_dicSpawnedRightUnits.Add(unitObject.Id, unitObject);
					}
					catch (System.Exception exception)
					{
						DebugEmpty.LogErrorFormat(exception.Message);
						continue;
					}
					
					unitObject.OnSpawn(locater.GetPositionRandom(i), locater.forward, null, 0);
				}
			}

			// This runs every fixed step during battle, so the stage can clear even in steps where
			// nothing spawned.
			if (NGameController.IsBattleStarted && m_checkClear.Call())
				NGameController.ReqStageClear();
		}
		
		private void InitConquestSchedule(IStageData argStage)
		{
			if (argStage == null)
				return;
			
			// Conquest bosses are scheduled from tick 0. The start delay is added to the boss end
			// tick instead. With bosses ending at 40 and a 30-tick delay, mobs start at 40 but
			// count as bosses until tick 70.
			m_lstRaidBossUnits.Clear();
			// 한 스폰당 틱 수
			m_iSpawnIntervalTick = NGameController.GetGameControlTick(argStage.spawnInterval);
			
			s_iEndTick.Value = 0;
			
			m_queueSpawns.Clear();
			int nextTick = AddSchedule(m_queueSpawns, 0, argStage.spawnBossNames, argStage.spawnInterval);

			m_iRaidBossEndTick = nextTick + NGameController.GetGameControlTick(m_fSpawnStartDelay);
			
			m_iRaidQueueLastTick = AddSchedule(m_queueSpawns,
				nextTick,
				argStage.spawnNames,
				argStage.spawnInterval);

			m_iRepeatCount = 1;
			
			// 공성전이라면, 궁수 유닛을 소환해둔다.
			var cData = argStage as NConquestData;
			// Enemy archers spawn at once, at the stage number's level. They go into the right
			// dictionary, so they must also be gone before the stage clears.
			if (cData != null
				&& cData.enemyArcherID > 0
				&& cData.enemyArcherCount > 0
				&& NMapSettings.currentMapInstance != null )
			{
				// 여기서 좌표를 잡아준다.
				NMapSettings.currentMapInstance.SetEnemyArcherPos(cData.enemyArcherPosX);
				
				// 다시 가져온다
				var arrPos = NMapSettings.currentMapInstance.enemyArcherTransforms;
				var unitData = Unit.GetTableData(cData.enemyArcherID);

				if (unitData != null && arrPos != null)
				{
					for (int i = 0; i < cData.enemyArcherCount; ++i)
					{
						var pos = arrPos.SafeGetAt(i);
						// Missing positions are skipped, so fewer archers than enemyArcherCount
						// can appear.
						if( pos == null )
							continue;
						
						var unitObject =
							UnitObjectManager.SpawnUnit(unitData, TeamSide.PlayerRight, m_iStageNo, transform);

						if( unitObject == null )
							continue;
						
						try
						{
							m_dicSpawnedRightUnits.Add(unitObject.Id, unitObject);
						}
						catch (System.Exception exception)
						{
							DebugEmpty.LogErrorFormat(exception.Message);
							continue;
						}
						
						unitObject.OnSpawn(pos.position, pos.forward, null, 0);
					}
				}
			}
		}
		
		private void InitRaidSchedule(IStageData argStage)
		{
			if (argStage == null)
				return;
			
			// In raids the boss phase ends exactly where the mob schedule begins.
			m_lstRaidBossUnits.Clear();
			// 한 스폰당 틱 수
			m_iSpawnIntervalTick = NGameController.GetGameControlTick(argStage.spawnInterval);
			
			s_iEndTick.Value = 0;
			
			m_queueSpawns.Clear();
			int nextTick = AddSchedule(m_queueSpawns,
				NGameController.GetGameControlTick(m_fSpawnStartDelay),
				argStage.spawnBossNames, argStage.spawnInterval);

			m_iRaidBossEndTick = nextTick;
			
			m_iRaidQueueLastTick = AddSchedule(m_queueSpawns,
				nextTick,
				argStage.spawnNames,
				argStage.spawnInterval);

			m_iRepeatCount = 1;
		}
		
		private void UpdateSpawnRaid(int argSpawnLevel)
		{
			if (m_queueSpawns == null)
				return;
			
			// 이건 무한 반복된다
			int currentCycleOffset = m_iRaidQueueLastTick * m_iRepeatCount;
			int currentTick = NGameController.GameControlTick;
			
			// 항상 큐가 시간이 가장 작은값이 맨 앞에 있다
			while (m_queueSpawns.Count > 0)
			{
				var peek = m_queueSpawns.Peek();
				if (peek.IsOverSpawnTick(currentTick) == false)
					return;

				// 실제 소환작업 진행
				m_queueSpawns.Dequeue();

				// 보스인지, 몹인지 확인
				var isBoss = currentTick < m_iRaidBossEndTick;
				if (isBoss == false)
				{
					// 마지막 아이템 Tick을 지났다면, 큐를 계속 돌려주고, 할때마다 누적해서 계속 돌려준다.
					if (currentCycleOffset <= peek.tick)
					{
						m_iRepeatCount++;
						currentCycleOffset = m_iRaidQueueLastTick * m_iRepeatCount;
					}

					// The entry comes back one m_iRaidQueueLastTick later. With a last tick of
					// 100, an entry at 70 repeats at 170, then at 270.
					peek.SetSpawnTick(m_iRaidQueueLastTick + peek.tick);
					m_queueSpawns.Enqueue(peek);
				}
				
				// 한베틀에 소환할 인원수에 따라 위치를 정하는 것으로 변경
				var locater = NMapSettings.ReqGetEnemyLocater(peek.unitAmount);
				
				for (int i = 0; i < peek.unitAmount; ++i)
				{
					var unitObject =
						UnitObjectManager.SpawnUnit(peek.unitID, TeamSide.PlayerRight, argSpawnLevel, transform);
					if ( unitObject == null )
						continue;

					try
					{
						m_dicSpawnedRightUnits.Add(unitObject.Id, unitObject);
					}
					catch (System.Exception exception)
					{
						DebugEmpty.LogErrorFormat(exception.Message);
						continue;
					}
					
					unitObject.OnSpawn(locater.GetPositionRandom(i), locater.forward, null, 0);

					// Boss units are tracked so DeadUnitRaid can tell when all of them have died.
					if (isBoss)
					{
						// 레이드 보스는 레이드 유닛 리스트에서 추적해서, 다 잡았는지 확인해야한다.
						m_lstRaidBossUnits.Add(unitObject);

						// 공성전 보스(오른쪽에 있는 성이라고 생각하면 됨)는 성으로 변경해줘야한다.
						var boss = unitObject as NUnitEnemyBoss;
						if (boss != null && m_stageData is NConquestData )
						{
							boss.SetCastle();
						}
					}
				}
			}
			
			if (NGameController.IsBattleStarted && m_checkClear.Call())
				NGameController.ReqStageClear();
		}
		
		private void DeadUnitRaid(NUnitObject argUnit)
		{
			// Only deaths of tracked bosses are acted on; every other death returns here.
			if( m_lstRaidBossUnits.Remove(argUnit) == false )
				return;

			// 보스가 1마리도 남지 않았다
			if (m_lstRaidBossUnits.Count <= 0 &&
			    // 타임아웃이 된 상태라면, 어짜피 다 죽어있을 것이다
			    m_iRaidBossEndTick <= NGameController.GameControlTick )
			{
				// 다 지워준다
				m_queueSpawns.Clear();

				// 몹을 다 잡은 처리를 한다.
				var it = m_dicSpawnedRightUnits.Values.GetEnumerator();
				while( it.MoveNext() )
				{
					if (it.Current == null || it.Current.IsDeadOrDespawned)
						continue;
					
					// Each remaining living enemy is killed with no attacker, no spell and no
					// experience drop.
					it.Current.OnDead(null, 0, false, false);
				}
			}
		}
		#endregion
	}
}
