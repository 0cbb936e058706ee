/*
 * Spawns a pooled mini status bar for each enemy, boss, guard or captain unit when it spawns, and
 * returns the bar to the pool when the unit despawns. Two static collections keyed by unit Id
 * track finished bars and spawns still loading. A despawn during loading removes the pending Id,
 * so the coroutine returns the late bar to the pool instead of binding it. The subscriptions last
 * from Start to OnDestroy, which also returns every tracked bar.
 */
using ObvaTro;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace FenbeTia
{
	/// <summary>
	/// 유닛 상태 미니UI 객체 생성자
	/// </summary>
	public class UIUnitStautsObjectManager : MonoBehaviour
	{
		/// <summary>
		/// Static, so these collections are shared by all manager instances.
		/// </summary>
		static private Dictionary<int, UIUnitStatusObject> s_dicStatusObjects = new Dictionary<int, UIUnitStatusObject>();
		static private HashSet<int> s_setPendingSpawns = new HashSet<int>();

		private IEnumerator CoSpawnStatusObject(NUnitObject argUnitObj)
		{
			if(argUnitObj == null)
				yield break;

			string szPrefabName = NConstant.Asset.GetMiniStatusUiName(argUnitObj.UnitObjectType, argUnitObj.IsAlly);
			SpawnRequest spawnReq = new SpawnRequest
			{
				CategoryType = ResourceCategoryType.MiniStatusUi,
				Name = szPrefabName
			};
			int nId = argUnitObj.Id;
			// The Id is marked before yielding, so a despawn while loading can cancel it.
			s_setPendingSpawns.Add(nId);
			yield return NPoolManager.ProcessSpawn(spawnReq, transform, true);

			// A unit despawned while its bar was spawning is no longer pending, so its bar goes
			// back to the pool.
			bool bPending = s_setPendingSpawns.Remove(nId);

			// A failed load only logs an error and ends.
			if(spawnReq.Result == null)
			{
				DebugEmpty.LogErrorFormat("CoSpawnStatusObject({0}) is Failed. {1} is not exist", argUnitObj.OriginalUnitId, szPrefabName);
				yield break;
			}

			if(!bPending)
			{
				NPoolManager.Despawn(spawnReq.CategoryType, spawnReq.Result);
				yield break;
			}

			// A bar without the component is logged and returned to the pool.
			UIUnitStatusObject uiStatus = spawnReq.Result.GetComponent<UIUnitStatusObject>();
			if(uiStatus == null)
			{
				DebugEmpty.LogErrorFormat("CoSpawnStatusObject({0}) is Failed. UIUnitStatusObject is not exist on {1}", argUnitObj.OriginalUnitId, szPrefabName);
				NPoolManager.Despawn(spawnReq.CategoryType, spawnReq.Result);
				yield break;
			}

			uiStatus.Init(argUnitObj);
			// The indexer replaces any entry already stored under the same Id.
			s_dicStatusObjects[nId] = uiStatus;
		}

		private void ClearStatusObjects()
		{
			foreach(var ui in s_dicStatusObjects.Values)
			{
				if(ui == null)
					continue;

				// Each bar goes back to the MiniStatusUi pool; null entries are skipped before the
				// map is emptied.
				NPoolManager.Despawn(ResourceCategoryType.MiniStatusUi, ui.transform);
			}

			s_dicStatusObjects.Clear();
		}

		private void OnSpawn(NUnitObject argUnit)
		{
			if(argUnit == null)
				return;

			// Units of any other type get no bar.
			if	(	argUnit.UnitObjectType != UnitObjectType.Enemy &&
					argUnit.UnitObjectType != UnitObjectType.EnemyBoss &&
					argUnit.UnitObjectType != UnitObjectType.Guard &&
					argUnit.UnitObjectType != UnitObjectType.Captain)
			{
				return;
			}

			StartCoroutine(CoSpawnStatusObject(argUnit));
		}

		private void OnDespawn(NUnitObject argUnit, bool argBySkill)
		{
			if(argUnit == null)
				return;

			int nId = argUnit.Id;
			// Removing the pending Id first cancels a spawn still in flight, even when no finished
			// bar exists yet.
			s_setPendingSpawns.Remove(nId);
			UIUnitStatusObject ui;
			if(!s_dicStatusObjects.TryGetValue(nId, out ui))
				return;

			if(ui != null)
			{
				NPoolManager.Despawn(ResourceCategoryType.MiniStatusUi, ui.transform);
			}

			// The entry is removed even when its stored bar is null.
			s_dicStatusObjects.Remove(nId);
		}

		private void OnDestroy()
		{
			ClearStatusObjects();

			NUnitObject.onSpawned.Delete(OnSpawn);
			NUnitObject.onDespawned.Delete(OnDespawn);
		}

		private void Start()
		{
			NUnitObject.onSpawned.Add(OnSpawn);
			NUnitObject.onDespawned.Add(OnDespawn);
		}
	}
}
