using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ObvaTro;
using static ObvaTro.EventEx;

namespace FenbeTia
{
	/// <summary>
	/// Scene-wide owner of the active battle map. Current type and instance are static, so the
	/// static Req* methods work through them without holding a reference to this component.
	/// </summary>
	public class NMapSettings : StaticMonoBehaviour<NMapSettings>
	{
		public static Type<NMapType, float> onMapChangeStarted = new Type<NMapType, float> ();

		/// <summary>
		/// 변경된 맵의 타입
		/// </summary>
		public static Type<MAP_TYPE, NMapSetInstance> onMapType = new Type<MAP_TYPE, NMapSetInstance> ();

		private static MAP_TYPE s_currentMapType;

		/// <summary>
		/// 현재 선택된 맵타입
		/// </summary>
		public static MAP_TYPE currentMapType
		{
			get { return s_currentMapType; }
		}

		private static NMapSetInstance s_mapInstance = null;

		/// <summary>
		/// 현재 활성화된 맵인스턴스
		/// </summary>
		public static NMapSetInstance currentMapInstance { get { return s_mapInstance; } }

		[SerializeField] private NMapSlotArea m_prefabSlotObject = null;
		[SerializeField] private GameObject m_prefabSlotBg = null;
		[SerializeField] private Transform m_tfRootSlotBg = null;

		// 적의 생성위치 정보
		[SerializeField] private Transform m_tfEnemyLeft = null;
		[SerializeField] private Transform m_tfEnemyRight = null;

		/// <summary>
		/// 맵타입
		/// </summary>
		[SerializeField] private NMapType m_mapNormal = null;
		[SerializeField] private NMapType m_mapPlunder = null;

		private GameObject m_objSlotBg = null;
		private Coroutine m_coMapChanging = null;

		/// <summary>
		/// 맵을 변경요청한다.
		/// </summary>
		/// <param name="argMapType">바꿀맵타입</param>
		/// <param name="argDuration">변경시간</param>
		/// <param name="argOnComplete">로딩완료시 콜백</param>
		public static void ReqMapType (MAP_TYPE argMapType, float argDuration, On argOnComplete)
		{
			// 현재 맵과 동일하면 리턴
			if (s_currentMapType == argMapType)
			{
				// The requested map is already current, so a pending change is cancelled, the
				// callback still runs right away and no change event fires.
				if (instance != null && instance.m_coMapChanging != null)
				{
					instance.StopCoroutine (instance.m_coMapChanging);
					instance.m_coMapChanging = null;
				}
				if (argOnComplete != null)
				{
					argOnComplete ();
				}
				return;
			}

			// 이상한 경우 리턴
			if (instance == null)
			{
				// With no settings object in the scene the callback still runs, so a caller
				// waiting on it is not left hanging.
				if (argOnComplete != null)
				{
					argOnComplete ();
				}
				return;
			}

			instance.ChangeMapAsync (argMapType, argDuration, argOnComplete);
		}


		/// <summary>
		/// 맵타입을 변경한다
		/// </summary>
		/// <param name="argMapType">ArgMap type.</param>
		private void SetMapType (NMapType argMapType)
		{
			// A null type is ignored, and reselecting the current type and map is a no-op that
			// raises no event.
			if (argMapType == null) return;
			if (s_currentMapType == argMapType.type && s_mapInstance == argMapType.mapInstance)
			{
				return;
			}

			s_currentMapType = argMapType.type;

			// The old map is hidden before the new one is shown. onMapType fires only after
			// s_mapInstance points at the new map, so listeners read the new instance.
			if (s_mapInstance != null)
				s_mapInstance.ShowMap (false);

			s_mapInstance = argMapType.mapInstance;
			if (s_mapInstance != null)
				s_mapInstance.ShowMap (true);

			onMapType.Call (s_currentMapType, s_mapInstance);
		}

		private void ChangeMapAsync (MAP_TYPE argMapType, float argDuration, On argOnComplete)
		{
			// This is null for a type with no map. The coroutine then skips the change but still
			// runs the callback.
			NMapType mapType = instance.GetMapType (argMapType);

			// A newer request cancels the pending one. The cancelled request's callback never runs
			// and its map is not applied.
			if (m_coMapChanging != null) // 이미 맵변경중이면
			{
				StopCoroutine (m_coMapChanging);
				m_coMapChanging = null;
			}

			m_coMapChanging = StartCoroutine (this.CoChangeMapInstance (mapType, argDuration, argOnComplete));
		}

		/// <summary>
		/// 맵을 변경하는 코루틴
		/// </summary>
		/// <param name="argMapType">Argument map type.</param>
		/// <param name="argDuration">Argument duration.</param>
		/// <param name="argOnComplete">Argument on complete.</param>
		/// <returns>The change map instance.</returns>
		private IEnumerator CoChangeMapInstance (NMapType argMapType, float argDuration, On argOnComplete)
		{
			if (argMapType != null)
			{
				// The deadline is taken before any loading, so load time counts toward the
				// duration. With a 2s duration and a 1.5s load, only 0.5s more is waited. A load
				// longer than the duration adds no wait.
				var fFinishTime = Time.time + argDuration; // 변경 후 기다려야할 시간
				onMapChangeStarted.Call (argMapType, argDuration);

				// Instance 비어있으면 로딩함.
				if (argMapType.mapInstance == null)
				{
					// Loads under this object's parent, and only when the map has no instance yet.
					yield return argMapType.CoLoadInstance (transform.parent);
				}

				// 변경 후 기다려야할 시간만큼 기다림
				while (Time.time < fFinishTime)
				{
					yield return null;
				}

				// The handle is cleared before the switch, so a request made after this point does
				// not stop a finished change.
				m_coMapChanging = null;

				SetMapType (argMapType);
			}


			if (argOnComplete != null)
			{
				argOnComplete ();
			}
		}

		


		/// <summary>
		/// Only NORMAL and PLUNDER have maps. Any other type gives null.
		/// </summary>
		private NMapType GetMapType (MAP_TYPE argType)
		{
			switch (argType)
			{
			case MAP_TYPE.NORMAL:
				return m_mapNormal;
			case MAP_TYPE.PLUNDER:
				return m_mapPlunder;
			}



			return null;
		}

		private NMapSetInstance GetMapInstance (MAP_TYPE argType)
		{
			NMapType mapType = GetMapType (argType);
			if (mapType != null) {
				return mapType.mapInstance;
			}
			return null;
		}


		public Transform enemyLeftTransform { get { return m_tfEnemyLeft; } }

		public Transform enemyRightTransform { get { return m_tfEnemyRight; } }

		/// <summary>
		/// 적의 왼쪽오프셋
		/// </summary>
		public Vector3 enemyLeftOffset
		{
			get
			{
				// Falls back to this object's position. With both spawn transforms missing, every
				// spawn point lands on the same spot.
				return m_tfEnemyLeft != null ? m_tfEnemyLeft.position : transform.position;
			}
		}
		/// <summary>
		/// 적의 오른쪽 오프셋
		/// </summary>
		public Vector3 enemyRightOffset
		{
			get
			{
				return m_tfEnemyRight != null ? m_tfEnemyRight.position : transform.position;
			}
		}

		public Vector3 enemyForward
		{
			get
			{
				if (m_tfEnemyLeft != null)
					return m_tfEnemyLeft.forward;
				if (m_tfEnemyRight != null)
					return m_tfEnemyRight.forward;
				// Enemies face left when neither spawn transform is set.
				return Vector3.left;
			}
		}

		public Vector3 GetEnemyRandomPosition ()
		{
			// Picks a uniform point on the segment between the left and right spawn positions.
			return Vector3.Lerp (enemyLeftOffset, enemyRightOffset, UnityEngine.Random.value);
		}

		public List<Vector3> GetEnemySpawnOffests (int argCount)
		{
			return GetEnemySpawnOffests (enemyLeftOffset, enemyRightOffset, argCount);
		}

		public NMapSpawnLocater GetSpawnLocater (int argCount)
		{
			return new NMapSpawnLocater (enemyForward, this.GetEnemySpawnOffests (argCount));
		}

		/// <summary>
		/// Spreads argCount points symmetrically about the middle (t = 0.5) of the left-right
		/// segment, never at the ends. A count of zero or less gives an empty list.
		/// </summary>
		private static List<Vector3> GetEnemySpawnOffests (Vector3 argLeft, Vector3 argRight, int argCount)
		{
			List<Vector3> lstReturn = new List<Vector3> ();

			if (argCount > 0)
			{
				var fOffest = 0.5f;

				if (argCount.IsEven ())
				{
					// Even count: each point sits at the centre of one of argCount equal slices,
					// added in mirrored pairs. For 4, unit is 0.25, giving t = 0.625, 0.375,
					// 0.875, 0.125.
					var unit = 1.0f / (float)argCount;
					var diff = unit * 0.5f;
					var scale = unit;

					for (int i = 0, j = argCount; i < j; i += 2)
					{
						lstReturn.Add (Vector3.Lerp (argLeft, argRight, fOffest - diff + scale));
						lstReturn.Add (Vector3.Lerp (argLeft, argRight, fOffest + diff - scale));

						scale += unit;
					}
				}
				else
				{
					// Odd count: the middle point comes first, then pairs one unit further out
					// each time. Dividing by count + 2 keeps the outer pair off the ends. For 3,
					// unit is 0.2, giving t = 0.5, 0.7, 0.3.
					var unit = 1.0f / (argCount + 2);

					var scale = unit;



					lstReturn.Add (Vector3.Lerp (argLeft, argRight, fOffest));

					for (int i = 1, j = argCount; i < j; i += 2)
					{
						lstReturn.Add (Vector3.Lerp (argLeft, argRight, fOffest + scale));
						lstReturn.Add (Vector3.Lerp (argLeft, argRight, fOffest - scale));

						scale += unit;
					}
				}
			}

			return lstReturn;
		}

		/// <summary>
		/// 컴포넌트를 넣어준다
		/// </summary>
		/// <param name="argTransforms">Argument transforms.</param>
		/// <param name="argPrefab">Argument prefab.</param>
		/// <param name="argDeckType">DeckType</param>
		private static void AddSlotComponent (Transform[] argTransforms, NMapSlotArea argPrefab, DECK_TYPE argDeckType)
		{
			if (argTransforms == null || argPrefab == null)
				return;

			// The slot index is the position in the array. Null entries are skipped but still use
			// up their index.
			for (int i = 0, j = argTransforms.Length; i < j; i++)
			{
				if (argTransforms[i] == null)
					continue;

				NMapSlotArea slotObj = Instantiate (argPrefab, argTransforms[i]);
				if (slotObj == null)
					continue;

				slotObj.Initialize (new SlotInfo (i, argDeckType));
			}
		}



		#region ----- UIUnitSlotItem.selectedSlot -----

		/// <summary>
		/// 선택된 슬롯 바뀌면 발동되는 이벤트
		/// </summary>
		/// <param name="argSlot">Argument slot.</param>
		private void OnSelectedSlot (SlotInfo argSlot)
		{
			// The shared background shows whenever any slot is selected.
			bool bActive = argSlot != SlotInfo.Empty;
			m_objSlotBg.SafeSetActive (bActive);
		}
		#endregion

		protected override void OnDestroy ()
		{
			base.OnDestroy ();

			UIUnitSlotItem.selectedSlot.DelObserver (OnSelectedSlot);

			s_mapInstance = null;
		}

		#region ----- CachedMonoBehaviour -----

		protected override void Awake ()
		{
			base.Awake ();
		}

		private void Start ()
		{
			// The normal map is selected at start. Slot markers go only on the normal map, and
			// only if its instance already exists rather than waiting for one to load.
			SetMapType (GetMapType (MAP_TYPE.NORMAL));

			// 플런더 맵에서는 슬롯이 없다??
			if (m_mapNormal != null)
			{
				if (m_mapNormal.mapInstance != null)
				{
					AddSlotComponent (m_mapNormal.mapInstance.heroTransforms, m_prefabSlotObject, DECK_TYPE.HERO);
					AddSlotComponent (m_mapNormal.mapInstance.towerTransforms, m_prefabSlotObject, DECK_TYPE.TOWER);
					AddSlotComponent (m_mapNormal.mapInstance.captainTransforms, m_prefabSlotObject, DECK_TYPE.CAPTAIN);
				}
			}


			// The background is created before the observer is added, because OnSelectedSlot
			// toggles this object.
			if (m_prefabSlotBg != null && m_tfRootSlotBg != null)
			{
				m_objSlotBg = Instantiate (m_prefabSlotBg, m_tfRootSlotBg);
			}

			UIUnitSlotItem.selectedSlot.AddObserver (OnSelectedSlot, true);
		}
		#endregion

		/// <summary>
		/// 해당 덱의 유닛 트렌스폼을 요청한다.
		/// </summary>
		/// <returns>The req get unit transform.</returns>
		/// <param name="argType">Argument type.</param>
		/// <param name="argIndex">Argument index.</param>
		public static Transform ReqGetUnitTransform (DECK_TYPE argType, int argIndex)
		{
			// Each of these lookups returns null while no map is active.
			if (s_mapInstance == null)
				return null;

			return s_mapInstance.GetUnitTransform (argType, argIndex);
		}

		/// <summary>
		/// 궁수 트랜스폼을 되돌린다
		/// </summary>
		/// <returns>궁수의 트랜스폼</returns>
		/// <param name="argIndex">Argument index.</param>
		public static Transform ReqGetArcherTransform (int argIndex)
		{
			if (s_mapInstance == null)
				return null;

			return s_mapInstance.archerTransforms.SafeGetAt (argIndex, null);
		}

		/// <summary>
		/// 영웅 트랜스폼을 얻는다
		/// </summary>
		/// <returns>The req get hero transform.</returns>
		/// <param name="argIndex">Argument index.</param>
		public static Transform ReqGetHeroTransform (int argIndex)
		{
			if (s_mapInstance == null)
				return null;

			return s_mapInstance.heroTransforms.SafeGetAt (argIndex, null);
		}

		/// <summary>
		/// 주장유닛의 위치정보를 얻는다
		/// </summary>
		/// <param name="argIndex"></param>
		/// <returns></returns>
		public static Transform ReqGetCaptainTransform (int argIndex)
		{
			if (s_mapInstance == null)
				return null;

			return s_mapInstance.captainTransforms.SafeGetAt (argIndex, null);
		}

		public static Transform ReqGetTowerTransform (int argIndex)
		{
			if (s_mapInstance == null)
				return null;

			return s_mapInstance.towerTransforms.SafeGetAt (argIndex, null);
		}

		/// <summary>
		/// 현재 선택한 맵에서 적궁수의 위치를 되돌린다.
		/// </summary>
		/// <returns>The req get enemy archer transform.</returns>
		public static Transform[] ReqGetEnemyArcherTransforms ()
		{
			if (s_mapInstance == null) return null;

			return s_mapInstance.enemyArcherTransforms;
		}

		public static NMapSpawnLocater ReqGetEnemyLocater (int argCount)
		{
			// Returns the default locater when no settings object exists.
			if (instance == null)
				return default (NMapSpawnLocater);

			return instance.GetSpawnLocater (argCount);
		}

		public static Vector3 ReqGetEnemyRandomPosition ()
		{
			// Returns the origin when no settings object exists.
			if (instance == null)
				return Vector3.zero;

			return instance.GetEnemyRandomPosition ();
		}
	}
}
