/*
 * Holds the lists of units and environment colliders on the field, shared through a lazily created
 * singleton. Objects register and unregister themselves by reference; List.Add accepts duplicates
 * and List.Remove takes out only the first match. OnBattleFinished empties every list without
 * destroying the objects.
 */
using System.Collections.Generic;
using UnityEngine;


namespace FenbeTia
{
	/// <summary>
	/// 필드에 펼쳐진 게임 오브젝트들을 관리
	/// </summary>
	public class NFieldObjects : MonoBehaviour
	{
		private static NFieldObjects _instance = null;

		/// <summary>
		/// 인스턴스
		/// </summary>
		public static NFieldObjects Instance
		{
			get
			{
				// With no instance, or after it was destroyed, a new GameObject is created with
				// this component; _instance is set only here, so a component placed by other means
				// is not what Instance returns.
				if (_instance == null)
				{
					var newGameObj = new GameObject("FieldObjects");

					_instance = newGameObj.gameObject.AddComponent<NFieldObjects>();
				}

				return _instance;
			}
		}

		public List<NUnitObject> UnitObjects { get; private set; }
		public List<EnvironmentObject> BoundaryColliders { get; private set; }
		public List<EnvironmentObject> WayColliders { get; private set; }
		public List<EnvironmentObject> BuildingColliders { get; private set; }

		public NFieldObjects()
		{
			// The numbers are initial capacities only; the lists grow past them.
			UnitObjects = new List<NUnitObject>(20);
			BoundaryColliders = new List<EnvironmentObject>(4);
			WayColliders = new List<EnvironmentObject>(3);
			BuildingColliders = new List<EnvironmentObject>();
		}

		public void OnBattleFinished()
		{
			// Only the references are dropped; units and colliders must register again for the
			// next battle.
			UnitObjects.Clear();
			BoundaryColliders.Clear();
			WayColliders.Clear();
			BuildingColliders.Clear();
		}

		public void AddBoundaryObject(EnvironmentObject objectCollider)
		{
			BoundaryColliders.Add(objectCollider);
		}

		public void RemoveBoundaryObject(EnvironmentObject objectCollider)
		{
			BoundaryColliders.Remove(objectCollider);
		}

		public void AddWayObject(EnvironmentObject objectCollider)
		{
			WayColliders.Add(objectCollider);
		}

		public void RemoveWayObject(EnvironmentObject objectCollider)
		{
			WayColliders.Remove(objectCollider);
		}

		public void AddBuildingObject(EnvironmentObject objectCollider)
		{
			BuildingColliders.Add(objectCollider);
		}

		public void RemoveBuildingObject(EnvironmentObject objectCollider)
		{
			BuildingColliders.Remove(objectCollider);
		}

		public void Add(NUnitObject unitObj)
		{
			UnitObjects.Add(unitObj);
		}

		public void Remove(NUnitObject unitObj)
		{
			UnitObjects.Remove(unitObj);
		}
	}
}
