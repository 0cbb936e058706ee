/*
 * Spawns units and their shadows from the pool and returns both on despawn. The SpawnUnit
 * overloads resolve the layer from the team and the data from the table, then take a pooled
 * character. An instance without a unit component gets its class added by unit type plus one-time
 * setup, and one that already has a component only gets new data. Both then receive a new object
 * ID and Init. Shadows are tracked by the unit's instance ID so DespawnUnit can return them, and
 * turning the shadow preference off clears optional shadows.
 */
using UnityEngine;
using System;
using ObvaTro;
using System.Collections.Generic;

namespace FenbeTia
{
	public class UnitObjectManager
	{

		/// <summary>
		/// Saved preference that decides shadows for Enemy and Guard units only. Captains, bosses
		/// and heroes get one regardless.
		/// </summary>
		public static PrefsBool isUseShadow = new PrefsBool("PREFS_USE_SHADOW", true);

		private static Dictionary<int, NUnitShadow> _attachedShadowMap = new Dictionary<int, NUnitShadow>();

		static UnitObjectManager()
		{
			// Subscribed once, in the static constructor, so preference changes reach OnUseShadow.
			isUseShadow.Subscribe(OnUseShadow, false);
		}
		
		public static NUnitObject SpawnUnit(int argUnitID, TeamSide argTeam, int argLevel, Transform argParentTf, float argModelOffsetPosY = 0f)
		{
			return SpawnUnit(argUnitID, argTeam.GetLayer(), argTeam, argLevel, argParentTf, argModelOffsetPosY);
		}

		public static NUnitObject SpawnUnit(int argUnitID, int argLayer, TeamSide argTeam, int argLevel, Transform argParentTf, float argModelOffsetPosY)
		{
			Unit unitData = Unit.GetTableData(argUnitID);

			return SpawnUnit(unitData, argLayer, argTeam, argLevel, argParentTf, argModelOffsetPosY);
		}

		public static NUnitObject SpawnUnit(Unit argUnitData, TeamSide argTeam, int argLevel, Transform argParentTf, float argModelOffsetPosY = 0f)
		{
			return SpawnUnit(argUnitData, argTeam.GetLayer(), argTeam, argLevel, argParentTf, argModelOffsetPosY);
		}

		public static NUnitObject SpawnUnit(Unit argUnitData, int argLayer, TeamSide argTeam, int argLevel, Transform argParentTf, float argModelOffsetPosY)
		{
			// Null data, such as an unknown table ID, gives null instead of a spawn.
			if (argUnitData == null)
				return null;
			
			UnitObjectType unitObjType = argUnitData.UnitObjectType;

			var request = new SpawnRequest
			{
				CategoryType = ResourceCategoryType.Character,
				Name = argUnitData.resourceID.ToString(),
			};

			Transform tf = NPoolManager.Spawn(request, argParentTf, false);
			if (tf == null)
				return null;
			
			// Scale, position and rotation are reset so each spawn starts from the same placement
			// whatever the pooled object held before.
			tf.localScale = Vector3.one;
			tf.position = Vector3.zero;
			tf.rotation = Quaternion.identity;

			// A component that is already present means one-time setup is skipped and only the
			// unit data is replaced.
			NUnitObject nUnitObj = tf.GetComponent<NUnitObject>();
			if (nUnitObj == null)
			{
				Type unitType = unitObjType.GetUnitObjectType();
				if (unitType == null)
				{
					DebugEmpty.LogWarningFormat("Invalid NUnitObject Type - {0}", unitObjType);
					return null;
				}

				nUnitObj = tf.gameObject.AddComponent(unitType) as NUnitObject;
				nUnitObj.State = NUnitObject.BasicStateType.Despawned;
				
				// 아바타 모델의 높이 오프셋 적용 
				if (!UnityUtility.NearlyEqual(argModelOffsetPosY, 0))
				{
					// The model height offset is applied only during first setup, so an instance
					// that already has a unit component keeps the offset it was given then.
					Transform modelTf = nUnitObj.transform.Find("Model");
					modelTf.localPosition = new Vector3(0, argModelOffsetPosY, 0);
				}

				nUnitObj.InitUnitOnce(argUnitData, argModelOffsetPosY);
			}
			else
			{
				nUnitObj.SetUnitData(argUnitData);
			}

			// Every spawn, whether first or repeated, gets a freshly allocated object ID.
			nUnitObj.Init(NGameController.AllocateUnitObjectId(), argLayer, argTeam, argLevel);

			SpawnShadow(nUnitObj);
		
			return nUnitObj;
		}

		public static void DespawnUnit(NUnitObject argUnitObj)
		{
			if(argUnitObj == null)
				return;
			
			DespawnShadow(argUnitObj.GetInstanceID());
			NPoolManager.Despawn(ResourceCategoryType.Character, argUnitObj.Tf);
		}

		private static void SpawnShadow(NUnitObject argUnitObj)
		{
			if ( argUnitObj == null )
				return;

			// Captains, bosses and heroes always get a shadow, Enemy and Guard units only when the
			// preference is on, and all other types never.
			bool useShadow = false;
			if ( argUnitObj.UnitObjectType == UnitObjectType.Captain || argUnitObj.UnitObjectType == UnitObjectType.EnemyBoss || argUnitObj.UnitObjectType == UnitObjectType.Hero)
			{
				useShadow = true;
			}
			else if( argUnitObj.UnitObjectType == UnitObjectType.Enemy || argUnitObj.UnitObjectType == UnitObjectType.Guard )
			{
				useShadow = isUseShadow;
			}

			if (useShadow)
			{
				SpawnRequest request = new SpawnRequest()
				{
					CategoryType = ResourceCategoryType.Effect,
					Name = NConstant.Asset.GetShadowName(argUnitObj.IsAlly),
				};
				
				Transform shadowTf = NPoolManager.Spawn(request, null, true);
				// Shadow size follows the unit radius; for example, radius 1.5 gives a uniform
				// scale of 1.2.
				shadowTf.localScale = Vector3.one * argUnitObj.Radius * 0.8f;
				shadowTf.localRotation = NPoolManager.GetPrefab(request).localRotation;

				// 그림자 초기화 

				NUnitShadow shadow = shadowTf.GetComponent<NUnitShadow>() ?? shadowTf.gameObject.AddComponent<NUnitShadow>();
				int unitInstanceId = argUnitObj.GetInstanceID();
				shadow.Init(argUnitObj, 0.1f);
				
				// Keyed by the unit's instance ID, so a later spawn of the same unit object
				// overwrites the entry.
				_attachedShadowMap[unitInstanceId] = shadow;
			}
		}

		private static void DespawnShadow(int argUnitObjInstanceID)
		{
			NUnitShadow shadow = null;
			_attachedShadowMap.TryGetValue(argUnitObjInstanceID, out shadow);
			// Units without a tracked shadow are ignored.
			if (shadow == null)
				return;

			_attachedShadowMap.Remove(argUnitObjInstanceID);
			NPoolManager.Despawn(ResourceCategoryType.Effect, shadow.transform);
		}

		/// <summary>
		/// With argOnOption true, shadows that ignore the option are kept. Both shadow pools are
		/// unloaded afterwards in every case.
		/// </summary>
		public static void ClearShadows(bool argOnOption = false)
		{
			var list = new List<Transform>();
			foreach (var curr in _attachedShadowMap.Values)
			{
				if (curr == null)
					continue;

				if (argOnOption && curr.isIgnoreShadowOption)
					continue;
				
				list.Add(curr.transform);
			}

			foreach (var curr in list)
			{
				if (curr == null)
					continue;
				NPoolManager.Despawn(ResourceCategoryType.Effect, curr);
			}
			NPoolManager.UnloadPool(ResourceCategoryType.Effect, NConstant.Asset.GetShadowName(false));
			NPoolManager.UnloadPool(ResourceCategoryType.Effect, NConstant.Asset.GetShadowName(true));
		}

		private static void OnUseShadow(bool argUse)
		{
			// Turning shadows on does nothing here; new shadows appear only when units spawn
			// later.
			if(argUse)
				return;
			ClearShadows(true);
		}
	}
}
