/*
 * Holds the loaded map's battle geometry, loads map prefabs and answers position queries for
 * moving skills. LoadMap cancels any running load and starts CoLoadMap. CoLoadMap spawns the map
 * under m_mapObjects, stores its NMapSettings in the static s_curMapSettings, static-batches it
 * through CombineMap and completes the returned AsyncHandle. The move queries work on 2D points:
 * GetNearestPositionForMoveSkill snaps a point onto the nearest edge of a rectangle, and
 * GetContactPosition finds where a path crosses an edge through GetContactPoint and
 * GetContactPointForDirectionMove. The static wrappers fall back to null, zero or false when there
 * is no instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ObvaTro;


namespace FenbeTia
{
	/// <summary>
	/// 맵 매니저
	/// </summary>
	public class NMapManager : ObvaTro.StaticMonoBehaviour<NMapManager> {

		// 현재 로드된 맵의 설정 (CoLoadMap에서 설정됨)
		private static NMapSettings s_curMapSettings = null;
    	
    	#region [멤버 변수(Inspector Editing)]

		// 전체 맵 영역
		public Rect WholeBattleArea;

		public List<PolygonColliderEachExtend> LeftSpawnablePolygonColliders;
		public List<PolygonColliderEachExtend> RightSpawnablePolygonColliders;

		/// <summary>
		/// GetNearestPositionForMoveSkill tests every entry in array order and uses the first that
		/// contains the target. GetContactPosition reads only entry 0 and needs the array to hold
		/// at least one element.
		/// </summary>
		public InvalidSpawn[] InvalidSpawnAreas;

		/// <summary>
		/// Root under which CoLoadMap spawns the map and whose descendants CombineMap batches;
		/// while it is unassigned, both return without doing anything.
		/// </summary>
		[SerializeField] private NMapObject m_mapObjects;
		#endregion

		/// <summary>
		/// 팀별 기반 시설들 - 출진캐릭터 잉여분 소환 위치 캐릭터 소환 위치, 수호타워, 등
		/// 해당 맵 리소스에서 따로 관리함 (Inspector)
		/// </summary>
		[Serializable]
		public class TeamBaseObjectSetting
		{
			public Vector3 SummonerPosition;
			[Serializable]
			public class GuardTower
			{
				public ExtendAreaIndex ExtendAreaIndex;
				public Vector3 Position;
			}
			public GuardTower[] GuardTowers;
		}

		public enum InvalidSpawnAreaType
		{
			AlwaysDifference, // 항상 차이
			DifferenceButOverlapInFullExtendArea, // 풀 연장 영역에만 겹쳐있지 않으면 차이
			OverlapInSpawnableArea, // 소환 가능 영역에 겹쳐있으면 차이
		}

		[Serializable]
		public class PolygonColliderEachExtend
		{
			public ExtendAreaIndex Key;
			public PolygonCollider2D Value;
		}

		[Serializable]
		public class InvalidSpawn
		{
			public Rect Area;
			public InvalidSpawnAreaType Type;
		}

		public enum ExtendAreaIndex
		{
			Base, Up, Down, FullExtend
		}

		#region [멤버 변수]
		public NRallyPoint[] RallyPoints;
		public NRallyPoint[] EndRallyPoints;
		public NRallyPoint EndRallyPointLeft;
		public NRallyPoint EndRallyPointRight;

		#endregion
		#region [자료 구조]
		#endregion
		#region [필드(Field)]
		#endregion
		#region [이벤트 함수 (유니티 엔진)]
		#endregion
		#region [이벤트 함수 (기타 클래스)]
		#endregion
		#region [Public 멤버 함수]

		/// <summary>
		/// 사용되지 않는 객체가 Draw Call을 요청하게 해서는 안되기 때문에, MapObject아래에 있는 Renderer가지고 있는 모든 자식들을 합치고 Unused된 (GameObject.SetActive(false)된) GameObject를 삭제하는 함수이다.
		/// </summary>
		public void CombineMap()
		{
            // WholeMap
            if (m_mapObjects == null)
            {
                return;
            }
            // GetComponentsInChildren without includeInactive returns the root and its active
            // descendants only. Objects carrying an Animation or Animator are left out because
            // statically batched meshes can no longer move.
            GameObject[] objTfs = m_mapObjects.GetComponentsInChildren<Transform>()
                .Where(tf => tf.GetComponent<Animation>() == null)
                .Where(tf => tf.GetComponent<Animator>() == null)
                .Select(tf => tf.gameObject).ToArray();

            StaticBatchingUtility.Combine(objTfs, m_mapObjects.gameObject);
		}

		/// <summary>
		/// 스킬 타겟팅 범위만큼 확장한 전체 전투 영역을 만든다.
		/// </summary>
		/// <param name="targetingSpec">스킬 타겟팅 정보</param>
		public UnityEngine.Rect MakeWholeBattleAreaPlusRange( TargetingSpecForSkillEffect targetingSpec)
		{
			

            switch (targetingSpec.Range.RangeType)
            {
                // 박스인 경우
                case AttackObjectType.Box:
                    {
                        // The box's z extent widens the rect's x axis and its x extent widens the
                        // y axis, half on each side. Example: area (0,0,20,10) with BoxSize x=2,
                        // z=4 gives position (-2,-1) and size (24,12).
                        float x = targetingSpec.Range.BoxSize.z;
                        float y = targetingSpec.Range.BoxSize.x;

						Vector2 position = UnityUtility.MakeCachedVector2(WholeBattleArea.position.x - x * 0.5f,
							WholeBattleArea.position.y - y * 0.5f);

						Vector2 size = UnityUtility.MakeCachedVector2(WholeBattleArea.size.x + x,
							WholeBattleArea.size.y + y);

						return new UnityEngine.Rect(position, size);
					}
                case AttackObjectType.Sphere:
                    {
                        // A sphere grows each side by its radius: radius 3 on (0,0,20,10) gives
                        // position (-3,-3) and size (26,16).
                        float halfDistance = targetingSpec.Range.SphereRadius;

                        float fullDistance = halfDistance * 2f;

						Vector2 position = UnityUtility.MakeCachedVector2(WholeBattleArea.position.x - halfDistance,
							WholeBattleArea.position.y - halfDistance);

						Vector2 size = UnityUtility.MakeCachedVector2(WholeBattleArea.size.x + fullDistance,
							WholeBattleArea.size.y + fullDistance);

						return new UnityEngine.Rect(position, size);
                    }
            }
            
            return WholeBattleArea;
        }

        /// <summary>
        /// 아처 제외, 무빙 스킬(대시, 이동기 등)이 지형에 걸렸을 떄 어디로 이동할 것인가
        /// 지형 바깥쪽으로 밖아내는 방식
        /// </summary>
        /// <param name="fromPosition">이전 위치</param>
        /// <param name="toPosition">이동할 위치</param>
        /// <returns></returns>
        public Vector3 GetNearestPositionForMoveSkill(Vector3 fromPosition, Vector3 toPosition)
		{
            Vector2 fromPositionVector2 = fromPosition.ToVector2();
            Vector2 toPositionVector2 = toPosition.ToVector2();

			// Equal 2D points mean there is no movement to resolve, so toPosition is returned as
			// is.
			if (fromPositionVector2 == toPositionVector2)
			{
				return toPosition;
			}

            if (InvalidSpawnAreas != null)
            {
                for (int i = 0, length = InvalidSpawnAreas.Length; i < length; i++)
                {
                    if (InvalidSpawnAreas[i] == null)
                    {
                        continue;
                    }

                    var check_area = InvalidSpawnAreas[i].Area;

                    // The first invalid area holding the target decides the result, which is
                    // returned at once without checking later areas or the battle area.
                    if (check_area.Contains(toPositionVector2))
                    {
                        return GetNearestPositionForMoveSkill(toPositionVector2, check_area);
                    }
                }
            }

            var area = this.WholeBattleArea;

            // A target outside the battle area is snapped onto its nearest edge by the same rule.
            if (!area.Contains(toPositionVector2))
            {
                return GetNearestPositionForMoveSkill(toPositionVector2, area);
            }

            return toPosition;
        }

        /// <summary>
        /// Picks an edge by comparing the angle of the point around the rect's center with the
        /// angle of the diagonal (width, height) from +x. Inside that angle on the right gives
        /// xMax, beyond 180 minus it on the left gives xMin, otherwise top or bottom, keeping the
        /// other coordinate. Example: rect (0,0,10,4) has center (5,2) and diagonal about 21.8°;
        /// point (9,3) is at about 14°, so it becomes (10,3).
        /// </summary>
        private Vector3 GetNearestPositionForMoveSkill(Vector2 positionVector2, Rect areaRect)
        {
            Vector2 rt = UnityUtility.MakeCachedVector2(1f, 0f);

            // Vector2.Angle is unsigned (0 to 180), so points above and below the center are
            // treated alike here.
            float angle0 = Vector2.Angle(rt, positionVector2 - areaRect.center);
            float angle1 = Vector2.Angle(rt, UnityUtility.MakeCachedVector2(areaRect.width, areaRect.height));

            if (angle0 < angle1)
            {
                if (positionVector2.x > areaRect.center.x)
                {
                    return UnityUtility.MakeCachedVector2(areaRect.xMax, positionVector2.y).ToVector3();
                }
            }
            if (angle0 > (180f - angle1))
            {
                if (positionVector2.x < areaRect.center.x)
                {
                    return UnityUtility.MakeCachedVector2(areaRect.xMin, positionVector2.y).ToVector3();
                }
            }
            // 아이템 상자처럼, 무빙스킬 모션으로 보여줌 = 그냥 텔포임. 바로 위에서 튕겨나가는 식으로 처리
            if (positionVector2.y > areaRect.center.y)
            {
                return UnityUtility.MakeCachedVector2(positionVector2.x, areaRect.yMax).ToVector3();
            }
            
            return UnityUtility.MakeCachedVector2(positionVector2.x, areaRect.yMin).ToVector3();
        }

        /// <summary>
        /// 접촉점
        /// </summary>
        /// <param name="fromPosition">이전 위치</param>
        /// <param name="toPosition">이동할 위치</param>
        /// <returns></returns>
        public Vector3 GetContactPosition(Vector3 fromPosition, Vector3 toPosition)
        {
            // Resolves a move against the first invalid area first and then against the battle
            // area, returning where the move should stop.
            Vector2 fromVector = fromPosition.ToVector2();

			Vector2 toVector = toPosition.ToVector2();

			if (fromVector == toVector)
			{
				return toPosition;
			}

			// Requires at least one InvalidSpawnAreas entry; only the first is tested.
			var movableArea = InvalidSpawnAreas[0].Area;

            // 두 벡터 사이의 원점에서, 다른 점으로 포인트가 뿜어나는걸 체크하기 때문에, 뒤집을 수 없음.
            // 따라서, 기본적으로 범위 바깥쪽에 찍힘.
            if (movableArea.Contains(toVector))
            {
                // With both ends inside the area, the target is pushed to the nearest edge.
                if (movableArea.Contains(fromVector))
                {
                    return GetNearestPositionForMoveSkill(toVector, movableArea);
                }
                else
                {
                    // 이동 기술에서는 이동이 되지 않고, 항상 Direction(방향)만 유효하다.
                    // 그래서, 시작점은 그대로 두고, 반전시켜서, 이동이 되도록 한다.
                    return GetContactPointForDirectionMove(toVector, fromVector, movableArea).ToVector3();
                }
            }

            var battleArea = this.WholeBattleArea;

            // Leaving the battle area from inside stops where the path meets its edge; when both
            // ends are outside, the target is snapped to the nearest edge instead.
            if (!battleArea.Contains(toVector))
            {
                if (!battleArea.Contains(fromVector))
                {
                    return GetNearestPositionForMoveSkill(toVector, battleArea);
                }
                else
                {
                    return GetContactPoint(fromVector, toVector, battleArea).ToVector3();
                }
            }

            // A target inside the battle area and outside the first invalid area is returned
            // unchanged.
            return toPosition;
        }

		/// <summary>
		/// Finds where the ray from inPositionVector2, along the direction
		/// UnityUtility.GetDirection gives for the two points, meets the rect's edge. The edge is
		/// chosen from outPositionVector2 with the same center and diagonal test as
		/// GetNearestPositionForMoveSkill.
		/// </summary>
		private Vector2 GetContactPoint(Vector2 inPositionVector2, Vector2 outPositionVector2, Rect areaRect)
		{
            // 지금까지 방식은 Area의 Min을 기준으로 Center와 각도를 구했지만
            // 이번에는 0, 0을 기준으로 sin cos를 구함
            
            Vector2 rt = UnityUtility.MakeCachedVector2(1f, 0f);
			Vector2 up = UnityUtility.MakeCachedVector2(0f, 1f);
            Vector2 direction = UnityUtility.GetDirection(inPositionVector2, outPositionVector2);

			float angle0 = Vector2.Angle(rt, outPositionVector2 - areaRect.center);
            float angle1 = Vector2.Angle(rt, UnityUtility.MakeCachedVector2(areaRect.width, areaRect.height));

            if (angle0 < angle1)
            {
                if (outPositionVector2.x > areaRect.center.x)
                {
                    // On a side edge the horizontal distance is fixed, and tan of the angle from
                    // +x gives the vertical offset, signed by direction.y. Example: rect
                    // (0,0,10,4), in (5,2), direction about 15.9°: x = 5, y ≈ 1.43, so the contact
                    // is (10, 3.43).
                    float angle = Vector2.Angle(rt, direction);
                    double radian = angle * (Math.PI / 180.0);
                    float tan = (float)Math.Tan(radian);
                    float x = areaRect.xMax - inPositionVector2.x;
                    float y = direction.y > 0 ? x * tan : -(x * tan); 
                    return inPositionVector2 + UnityUtility.MakeCachedVector2(x, y);
                }
            }
            if (angle0 > (180f - angle1))
            {
                if (outPositionVector2.x < areaRect.center.x)
                {
					float angle = Vector2.Angle(rt, direction);
					double radian = angle * (Math.PI / 180.0);
					float tan = (float)Math.Tan(radian);
					// Here x is negative and the angle exceeds 90°, so tan is negative as well and
					// their product is positive before direction.y sets the sign.
					float x = areaRect.xMin - inPositionVector2.x;
                    float y = direction.y > 0 ? x * tan : -(x * tan);
                    return inPositionVector2 + UnityUtility.MakeCachedVector2(x, y);
                }
            }
            if (outPositionVector2.y > areaRect.center.y)
            {
                // Top and bottom edges swap roles: the vertical distance is fixed and tan of the
                // angle from +y gives the horizontal offset, signed by direction.x.
                float angle = Vector2.Angle(up, direction);
				double radian = angle * (Math.PI / 180.0);
				float tan = (float)Math.Tan(radian);
                float y = areaRect.yMax - inPositionVector2.y;
                float x = direction.x > 0 ? y * tan : -(y * tan);
                return inPositionVector2 + UnityUtility.MakeCachedVector2(x, y);
            }
            float angle2 = Vector2.Angle(up, direction);
			double radian2 = angle2 * (Math.PI / 180.0);
			float tan2 = (float)Math.Tan(radian2);
            float y2 = areaRect.yMin - inPositionVector2.y;
            float x2 = direction.x > 0 ? y2 * tan2 : -(y2 * tan2);
            return inPositionVector2 + UnityUtility.MakeCachedVector2(x2, y2);

        }

        /// <summary>
        /// Called with the target as inPositionVector2 and the start as outPositionVector2. If in
        /// lies on the side out picks, GetContactPoint runs as is; otherwise out is mirrored
        /// through in (2·in − out) so the ray heads away from the start. Example: rect (0,0,10,4),
        /// in (3,2), out (12,3): the right side is picked but in.x &lt; 5, so out becomes (-6,1),
        /// which resolves against the left edge.
        /// </summary>
        private Vector2 GetContactPointForDirectionMove(Vector2 inPositionVector2, Vector2 outPositionVector2, Rect areaRect)
        {
			Vector2 rt = UnityUtility.MakeCachedVector2(1f, 0f);

			float angle0 = Vector2.Angle(rt, outPositionVector2 - areaRect.center);
			float angle1 = Vector2.Angle(rt, UnityUtility.MakeCachedVector2(areaRect.width, areaRect.height));

			if (angle0 < angle1)
			{
				if (outPositionVector2.x > areaRect.center.x)
				{
                    if (inPositionVector2.x > areaRect.center.x)
                    {
                        return GetContactPoint(inPositionVector2, outPositionVector2, areaRect);
                    }
                    else
                    {
                        outPositionVector2 = inPositionVector2 + (inPositionVector2 - outPositionVector2);

                        return GetContactPoint(inPositionVector2, outPositionVector2, areaRect);
					}
				}
			}
			if (angle0 > (180f - angle1))
			{
				if (outPositionVector2.x < areaRect.center.x)
				{
					if (inPositionVector2.x < areaRect.center.x)
                    {
                        return GetContactPoint(inPositionVector2, outPositionVector2, areaRect);
                    }
                    else
                    {
						outPositionVector2 = inPositionVector2 + (inPositionVector2 - outPositionVector2);

						return GetContactPoint(inPositionVector2, outPositionVector2, areaRect);
					}
				}
			}
			if (outPositionVector2.y > areaRect.center.y)
			{
                if (inPositionVector2.y > areaRect.center.y)
                {
                    return GetContactPoint(inPositionVector2, outPositionVector2, areaRect);
                }
                else
                {
					outPositionVector2 = inPositionVector2 + (inPositionVector2 - outPositionVector2);

					return GetContactPoint(inPositionVector2, outPositionVector2, areaRect);
				}
			}

			if (inPositionVector2.y < areaRect.center.y)
            {
                return GetContactPoint(inPositionVector2, outPositionVector2, areaRect);
            }
            else
            {
				outPositionVector2 = inPositionVector2 + (inPositionVector2 - outPositionVector2);

				return GetContactPoint(inPositionVector2, outPositionVector2, areaRect);
			}
		}
        
        public GameObject MapObjects
        {
            get
            {
                return m_mapObjects != null ? m_mapObjects.gameObject : null;
            }
        }
        #endregion

        #region [Private 멤버-라우트가 만들어져서, Battle에 사용됨.]
        /// <summary>
        /// Only the sign of foward.x matters: positive gives EndRallyPointRight, zero or negative
        /// gives EndRallyPointLeft, and the result is null while EndRallyPoints is unassigned.
        /// </summary>
        public NRallyPoint GetNextRallyPoint(Vector3 foward, Vector3 position)
		{
            if (EndRallyPoints == null)
			{
				return null;
			}

            if (foward.x > 0)
            {
                return EndRallyPointRight;
            }

            return EndRallyPointLeft;
		}
		#endregion
		#region [디버그 : Editor에서 Map 보여주기 용]
        /// <summary>
        /// Draws each invalid area as a magenta wire box 7 units tall, with the rect's x and y on
        /// world x and z, and each spawnable outline in blue.
        /// </summary>
        protected virtual void OnDrawGizmos()
        {
            if (InvalidSpawnAreas != null)
            {
                foreach (var area in InvalidSpawnAreas)
                {
                    var rect = area.Area;

                    Gizmos.color = Color.magenta;

					Gizmos.DrawWireCube(UnityUtility.MakeCachedVector3(rect.center.x, 0.1f, rect.center.y),
										UnityUtility.MakeCachedVector3(rect.size.x, 7f, rect.size.y));
				}
            }

			if (LeftSpawnablePolygonColliders != null)
			{
                foreach (var pair in LeftSpawnablePolygonColliders)
                {
                    DrawAreaGizmo(pair.Value, Color.blue);
                }
			}

            if (RightSpawnablePolygonColliders != null)
            {
                foreach (var pair in RightSpawnablePolygonColliders)
                {
                    DrawAreaGizmo(pair.Value, Color.blue);
                }
            }
		}

        protected void DrawAreaGizmo(PolygonCollider2D col, Color color)
        {
            Gizmos.color = color;

            if (col != null)
            {
                // Index 0 draws the closing edge from the last point back to the first, so the
                // outline is closed.
                for (int i = 0; i < col.points.Length; i++)
                {
                    if (i != 0)
                    {
						Gizmos.DrawLine(UnityUtility.MakeCachedVector3(col.points[i - 1].x, 0.15f, col.points[i - 1].y),
							UnityUtility.MakeCachedVector3(col.points[i].x, 0.15f, col.points[i].y));
                    }
                    else
                    {
						Gizmos.DrawLine(UnityUtility.MakeCachedVector3(col.points[col.points.Length - 1].x, 0.15f, col.points[col.points.Length - 1].y),
							UnityUtility.MakeCachedVector3(col.points[0].x, 0.15f, col.points[0].y));
					}
                }
            }
        }
        #endregion
        #region [외부 접근 프로퍼티]
        /// <summary>
        /// Null before the first successful load and after a failed one.
        /// </summary>
        public static NMapSettings mapSettings { get { return s_curMapSettings; } }
        #endregion

        #region [외부 접근 메서드(정적)]
        /// <summary>
        /// Returns null and starts no load when there is no instance.
        /// </summary>
        public static AsyncHandle ReqLoadMap(string argMapName)
		{
			if (instance == null)
			{
				return null;
			}
			return instance.LoadMap(argMapName);
		}

		#endregion
		#region [외부 접근 메서드(인스턴스)]
		/// <summary>
		/// Stopping the coroutine also skips that load's completion callback.
		/// </summary>
		private void StopLoadMap()
		{
			if (m_coLoading == null)
			{
				return;
			}
			StopCoroutine(m_coLoading);
			m_coLoading = null;
		}

		/// <summary>
		/// 맵 로딩
		/// </summary>
		/// <param name="argMapName">맵 이름</param>
		/// <returns></returns>
		public AsyncHandle LoadMap(string argMapName)
		{
			
			// Cancels a previous load so only the newest map spawns under m_mapObjects.
			StopLoadMap();

			AsyncHandle handle = new AsyncHandle();

			// The handle completes on success and on failure alike; the success flag is not passed
			// on.
			m_coLoading = StartCoroutine(CoLoadMap(argMapName, (bool bSuccess) =>
				{
					m_coLoading = null;

					handle.Complete();
				}));

			return handle;
		}


		#endregion

		#region [Private 멤버 함수]
		private Coroutine m_coLoading;

		/// <summary>
		/// 맵 로딩(Coroutine)
		/// 맵은 미리 로딩을 하지 않음. (1. 씬 진입(UISceneStage)  2. Ready 버튼 누르고(UIBattleReadyManager) 3. Battle API 응답시.(NBattleManager)
		/// </summary>
		/// <param name="argMapName">맵 이름</param>
		/// <param name="argCompleted">스폰 완료 콜백</param>
		/// <returns></returns>
		private IEnumerator CoLoadMap(string argMapName, Action<bool> argCompleted)
		{
			// Without a map root, the coroutine ends without calling argCompleted.
			if (m_mapObjects == null)
			{
				yield break;
			}

			StopLoadMap();
           			
			SpawnRequest reqMap = new SpawnRequest
			{
				CategoryType = ResourceCategoryType.Map,
				Name = argMapName
			};

			// Spawns the map prefab under m_mapObjects and waits; reqMap.Result is then checked
			// for null to decide success.
			Coroutine coLoading = StartCoroutine(NPoolManager.ProcessSpawn(reqMap, m_mapObjects.transform, true));

			yield return coLoading;
			coLoading = null;

			bool bSuccess = false;

			if (reqMap.Result == null)
			{
				s_curMapSettings = null;
                DebugEmpty.LogErrorFormat("NMapManager.CoLoadMap({0}) is failed - Spawn is failed", argMapName);
			}
			else
			{
				// Success needs only a spawned object; the stored settings are null if the object
				// has no NMapSettings component.
				s_curMapSettings = reqMap.Result.GetComponent<NMapSettings>();

				bSuccess = true;

				// Batching runs after the spawn so the new map's meshes are included.
				CombineMap();
			}

            if (argCompleted != null)
            {
                argCompleted(bSuccess);
            }

        }

		#endregion

		public static NRallyPoint SafeGetNextRallyPoint(Vector3 foward, Vector3 position)
        {
			if (instance == null)
			{
				return null;
			}

			return instance.GetNextRallyPoint(foward, position);
		}

        /// <summary>
        /// Returns Vector3.zero when there is no instance.
        /// </summary>
        public static Vector3 SafeGetContactPosition(Vector3 fromPosition, Vector3 toPosition)
        {
            if (instance == null)
            {
                return Vector3.zero;
            }

            return instance.GetContactPosition(fromPosition, toPosition);
        }

        public static bool SafeIsInSpawnablePolygon(Vector2 position, TeamSide side, bool isRightPositionPlayer)
        {
            if (instance == null)
            {
                return false;
            }

            return true;
        }
    }

}
