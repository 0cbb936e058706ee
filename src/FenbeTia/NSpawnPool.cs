/*
 * A component that owns one named pool and keeps a NObjectPool queue per prefab name. Instances
 * are created as its children and renamed to exactly their prefab's name, because Spawn, Despawn
 * and the queues all look objects up by that name. A static registry maps pool names to
 * components; it is filled by Awake through AddPool and emptied in OnDestroy, and NPoolManager
 * reaches pools through GetPool.
 */
namespace FenbeTia {
	using System.Collections.Generic;

	using UnityEngine;
using ObvaTro;


	/// <summary>
	/// 하나의 종류에서 여러개의 동기화된 인스턴스(프리팹)를 붕어빵틀처럼 생성하는 클래스.
	/// </summary>
	public class NSpawnPool : MonoBehaviour {
        public NSpawnPool() {
        }

        /// <summary>
        /// Keys are prefab names, which match the instance names that Despawn reads.
        /// </summary>
        private readonly IDictionary<string, NObjectPool> _objectPools = new Dictionary<string, NObjectPool>();

		/// <summary>
		/// 프리팹으로 부터 인스턴스를 count 만큼시킨다.
		/// </summary>
		public void Preload(GameObject prefab, int count = 1) {
			if (prefab == null) {
				return;
			}

			string prefabName = prefab.name;

			// 풀 생성.
			if (!_objectPools.ContainsKey(prefabName)) {
				_objectPools[prefabName] = new NObjectPool();
			}

			// 인스턴스 생성.
			for (int i = 0; i < count; i++) {
                // The position is given in world space, so instances start at the world origin
                // under the pool.
                var go = Instantiate(prefab, Vector3.zero, prefab.transform.rotation, transform);
                // Renaming removes the "(Clone)" suffix Unity adds, so the name matches the queue
                // key.
                go.name = prefabName;
                go.transform.gameObject.SetActive(false);
				_objectPools[prefabName].Despawn(go.transform);
			}
		}

		/// <summary>
		/// 인스턴스 생성하여 반환 (프리팹으로부터)
		/// </summary>
        public Transform InstantiateAndSpawn(GameObject prefab)
        {
			if (prefab == null) {
				return null;
			}

			string prefabName = prefab.name;

			// 풀 생성.
			if (!_objectPools.ContainsKey(prefabName)) {
				// The queue is created so that a later Despawn of this instance finds it; the
				// instance itself is not enqueued.
				_objectPools[prefabName] = new NObjectPool();
			}

			// 인스턴스 생성.
			var go = Instantiate(prefab, Vector3.zero, prefab.transform.rotation, transform);
			go.name = prefabName;
            return go.transform;
		}

		/// <summary>
		/// 객체풀에 이름에 해당하는 오브젝트가 있으면 꺼내서 반환.
		/// </summary>
		public Transform Spawn(string objectName, bool activate) {
			NObjectPool pool;
			// A missing or empty queue gives null, which callers treat as a signal to create a new
			// instance.
			if (!_objectPools.TryGetValue(objectName, out pool) || pool.Count <= 0) {
				return null;
			}

            var tf = pool.Spawn();
            tf.gameObject.SetActive(activate);

			return tf;
		}

		/// <summary>
		/// 객체풀에 이름에 해당하는 오브젝트를 넣는다.
		/// </summary>
		public void Despawn(Transform tf) {
			if (tf == null) {
				return;
			}

			string name = tf.name;

			if (!_objectPools.ContainsKey(name)) {
				DebugEmpty.LogErrorFormat("Despawn({0}) is failed - ObjectPool does not exist.", name);
				return;
			}

			// This reset happens before the duplicate check, so even a repeated Despawn
			// deactivates and reparents the object.
			tf.gameObject.SetActive(false);
			tf.SetParent(transform);
			tf.position = Vector3.zero;

			// Contains scans the whole queue; without this check the same object could be handed
			// out twice.
			if (_objectPools[name].Contains(tf)) {
				DebugEmpty.LogWarningFormat("Despawn({0}) is failed - Already despawned.", name);
				return;
			}

			_objectPools[name].Despawn(tf);
		}

        /// <summary>
        /// 원하는 이름의 캐싱된 개수 반환
        /// </summary>
        /// <param name="objectName"></param>
        /// <returns></returns>
        public int GetCachingCount(string objectName)
        {
            NObjectPool pool;
            _objectPools.TryGetValue(objectName, out pool);
            if (pool == null)
                return 0;

            return pool.Count;
        }


        /// <summary>
        /// 특정 풀을 비워준다.
        /// </summary>
        /// <param name="argName"></param>
        public void ClearPool(string argName)
		{
			NObjectPool pool = null;
			_objectPools.TryGetValue(argName, out pool);

			if (pool == null)
			{
				return;
			}

			pool.ClearObjects();
		    // After the queue is removed, despawning an outstanding instance with this name logs
		    // an error.
		    _objectPools.Remove(argName);
		}


		/// <summary>
		/// 객체의 갯수를 지정된 갯수로 유지하도록 설정.
		/// </summary>
		public int SetCachingSize(string argName, int argSize) {
			NObjectPool objectPool;
			_objectPools.TryGetValue(argName, out objectPool);

			if (objectPool == null) {
				return 0;
			}

			// SetSize only trims: 5 stored with a size of 3 destroys 2 and returns 3, while 2
			// stored returns 2.
			objectPool.SetSize(argSize);
			return objectPool.Count;
		}



		/// <summary>
		/// Pools are keyed by GameObject name, one per category in NPoolManager's use.
		/// </summary>
		static Dictionary<string, NSpawnPool> s_dicPools = new Dictionary<string, NSpawnPool>();

		public static Dictionary<string, NSpawnPool> pools { get { return s_dicPools; } }
		public static NSpawnPool GetPool(string argName, Transform argCreateParent = null) {
			NSpawnPool pool = null;
			s_dicPools.TryGetValue(argName, out pool);

			// If can't find pool.
			if (pool == null && argCreateParent != null) {
				GameObject poolGo = new GameObject(argName);
				poolGo.transform.SetParent(argCreateParent);

				// AddComponent on an active object runs Awake at once, which registers the pool
				// under argName before the next line stores the same value again.
				pool = poolGo.AddComponent<NSpawnPool>();
				s_dicPools[argName] = pool;
			}

			return pool;
		}

		private static bool AddPool(NSpawnPool argPool) {
			if (argPool == null) {
				return false;
			}

			// The first pool registered under a name is kept, and later ones are rejected.
			if (s_dicPools.ContainsKey(argPool.name)) {
				DebugEmpty.LogErrorFormat("NSpawnPool.AddPool({0}) is failed. already exist pool", argPool.name);
				return false;
			}

			s_dicPools[argPool.name] = argPool;
			return true;
		}

		void OnDestroy() {
			// This removes whatever entry is stored under this object's name.
			s_dicPools.Remove(name);
		}

		void Awake() {
			AddPool(this);
		}
	}
}
