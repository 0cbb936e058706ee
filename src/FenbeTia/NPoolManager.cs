/*
 * Keeps one NSpawnPool per resource category, named after the enum value and created under a
 * shared "SpawnPools" root object, and moves objects in and out of it. Preloading tops a category
 * pool up to a requested count of inactive instances, either at once or after an async load. Spawn
 * takes a pooled instance by prefab name, or loads the prefab and creates a new instance when the
 * queue is empty; Despawn hands it back. The root must exist (OnAwake or OnSceneChanged sets it)
 * before any of this works; until then every call that goes through CreatePool logs an error and
 * gives null or does nothing.
 */
namespace FenbeTia {
    using System.Collections;

    using ObvaTro;

    using UnityEngine;


    /// <summary>
    /// 풀 관리자.
    /// </summary>
    public class NPoolManager : MonoSingleton<NPoolManager> {
        public NPoolManager() {
        }

        /// <summary>
        /// 인스턴스 동적 생성 오브젝트(SpawnPools)가 생성되어지는 공통 부모
        /// </summary>
        private static GameObject _spawnPoolRoot;

        /// <summary>
        /// NPoolManager
        /// </summary>
        static NPoolManager() {
            if (Instance != null) {
                Instance.OnSceneChanged(string.Empty);
            }
        }

        /// <summary>
        /// Scene이 변경될 때 호출됨
        /// </summary>
        /// <param name="sceneName"></param>
        public void OnSceneChanged(string sceneName)
        {
            // GameObject.Find returns a real null when nothing matches, so `??` only creates a
            // root when none exists. Repeated scene changes reuse the one that is there. The
            // sceneName argument is not read.
            _spawnPoolRoot = GameObject.Find("SpawnPools") ?? new GameObject("SpawnPools");
        }

        protected override void OnAwake() {
            // The static constructor runs before the first instance exists, so the root is set up here.
            OnSceneChanged(string.Empty);
        }

        /// <summary>
        /// 풀 생성.
        /// </summary>
        public static NSpawnPool CreatePool(string poolName) {
            // Every spawn, preload and despawn path goes through this check, so a missing root
            // stops all of them.
            if (_spawnPoolRoot == null) {
                DebugEmpty.LogErrorFormat("CreatePool({0}) is failed - not initialized", poolName);
                return null;
            }

            // Passing the root as parent makes GetPool get-or-create: the first call for "Effect"
            // adds an "Effect" child under the root, and later calls return that same component.
            return NSpawnPool.GetPool(poolName, _spawnPoolRoot.transform);
        }

        /// <summary>
        /// 프리팹과 n개만큼 객체풀 생성 및 사전로딩(인별 로드)
        /// </summary>
        public static void PreloadPool(ResourceInfo resourceInfo) {
            PreloadPool(resourceInfo.CategoryType, resourceInfo.ResourceName, resourceInfo.Count);
        }

        /// <summary>
        /// 프리팹과 n개만큼 객체풀 생성 및 사전로딩(인별 로드)
        /// </summary>
        public static void PreloadPool(ResourceCategoryType categoryType, string prefabName, int count = 1) {
            string poolName = categoryType.ToString();

            NSpawnPool pool = CreatePool(poolName);
            if (pool == null) {
                return;
            }

            // SetCachingSize only shrinks a queue and returns what is left. With 5 stored and
            // count 3 it destroys 2 and returns 3, so nothing more is done. With 1 stored it
            // returns 1, and 2 more are preloaded. A queue that does not exist yet gives 0.
            var cachingCount = pool.SetCachingSize(prefabName, count);
            if (cachingCount >= count) {
                return;
            }

            // This goes through NPreLoader's caches, so a prefab that was loaded before is not
            // read again.
            GameObject prefab = NResourceManager.Load<GameObject>(categoryType, prefabName);
            if (prefab == null) {
                DebugEmpty.LogErrorFormat("PreloadPool(Category={0}, Prefab={1}) is failed - loading fail", poolName, prefabName);
                return;
            }

            // Only the shortfall is created, e.g. count 4 with 1 cached gives 3 new instances.
            pool.Preload(prefab, count - cachingCount);
        }

        /// <summary>
        /// 비동기 프리팹 & 풀 생성 및 로딩(ResourceInfo)
        /// </summary>
        public static AsyncHandle PreloadPoolAsync(ResourceInfo resourceInfo) {
            return PreloadPoolAsync(resourceInfo.CategoryType, resourceInfo.ResourceName, resourceInfo.Count);
        }

        /// <summary>
        /// 비동기 프리팹 & 풀 생성 및 로딩(풀이름, 프리팹, 사전로드 숫자, int)
        /// </summary>
        public static AsyncHandle PreloadPoolAsync(ResourceCategoryType categoryType, string prefabName, int count = 1) {
            string poolName = categoryType.ToString();

            NSpawnPool pool = CreatePool(poolName);
            if (pool == null) {
                return null;
            }

            int iCachingCount = pool.SetCachingSize(prefabName, count);

            // Null is returned both here and on a missing root, so callers cannot rely on getting
            // a handle back.
            if (iCachingCount >= count) {
                return null;
            }

            // The lambda captures pool and iCachingCount at call time. The top-up amount is that
            // snapshot's shortfall, even if the queue changed while the load was pending.
            System.Action<GameObject> onLoadedComponent = result =>
            {
                if (result == null) {
                    DebugEmpty.LogErrorFormat("ProcessPreloadPool(PoolName={0}, Prefab={1}) is failed - loading fail", poolName, prefabName);
                }
                else
                {
                    pool.Preload(result, count - iCachingCount);
                }
            };

            // T is inferred as GameObject. NPreLoader completes the handle only after this
            // callback has run, so the instances exist once the handle is done.
            return NPreLoader.PreloadAsync(categoryType, prefabName, onLoadedComponent);
        }

        /// <summary>
        /// 비동기 리소스 로딩
        /// </summary>
        /// <param name="categoryType"></param>
        /// <param name="prefabName"></param>
        /// <param name="onLoadComplete"></param>
        private void LoadPrefabAsync(ResourceCategoryType categoryType, string prefabName, System.Action<GameObject> onLoadComplete)
        {
            StartCoroutine(CoLoadPrefabAsync(categoryType, prefabName, onLoadComplete));
        }

        /// <summary>
        /// 비동기 프리팹 로딩
        /// </summary>
        private static IEnumerator CoLoadPrefabAsync(ResourceCategoryType categoryType, string prefabName, System.Action<GameObject> onLoadComplete)
        {
            // ProcessLoad is a thin wrapper over NPreLoader.LoadAsync, which checks both caches
            // before reading from Resources.
            yield return NResourceManager.ProcessLoad(categoryType, prefabName, onLoadComplete);
        }

        /// <summary>
        /// 원하는 풀에서 원하는 객체를 가져온다. 없으면 자동으로 생성.
        /// </summary>
        public static Transform Spawn(SpawnRequest arg, Transform parentTf = null, bool activate = true) {
            if (arg == null) {
                return null;
            }

            string poolName = arg.CategoryType.ToString();

            NSpawnPool pool = CreatePool(poolName);
            if (pool == null) {
                return null;
            }

            // This returns null when no queue exists for the name or the queue is empty. In that
            // case a fresh instance is made below.
            Transform tf = pool.Spawn(arg.Name, activate);
            if (tf == null) {
                GameObject prefab = NResourceManager.Load<GameObject>(arg.CategoryType, arg.Name);
                // InstantiateAndSpawn returns null for a null prefab, so this one check covers a
                // failed load. The new instance is not enqueued; it joins the queue only when it
                // is despawned.
                tf = pool.InstantiateAndSpawn(prefab);
                if (tf == null) {
                    return null;
                }

                // Pooled instances are already activated inside pool.Spawn; only fresh ones need
                // the flag applied here.
                tf.gameObject.SetActive(activate);
            }

            // 부모 설정
            if (parentTf != null) {
                // With no parent given, the instance stays under its pool object.
                tf.SetParent(parentTf);
            }

            return tf;
        }

        /// <summary>
        /// 원하는 풀에서 원하는 객체를 가져온다. 없으면 자동으로 생성.
        /// </summary>
        public static IEnumerator ProcessSpawn(SpawnRequest arg, Transform parentTf = null, bool activate = true) {
            if (arg == null) {
                yield break;
            }

            string poolName = arg.CategoryType.ToString();

            NSpawnPool pool = CreatePool(poolName);
            if (pool == null) {
                yield break;
            }

            // Unlike Spawn, this coroutine has no return value. The instance is written to
            // arg.Result at the end, and on any failure Result is left as it was.
            Transform tf = pool.Spawn(arg.Name, activate);
            if (tf == null) {
                GameObject prefab = null;
                // Yielding the nested IEnumerator makes the caller wait until the load callback
                // has set prefab.
                yield return CoLoadPrefabAsync(arg.CategoryType, arg.Name, result =>
                {
                    prefab = result;
                });

                tf = pool.InstantiateAndSpawn(prefab);
                if (tf == null) {
                    DebugEmpty.LogErrorFormat("ProcessSpawn(ObjectName={0}) is failed - prefab is null", arg.Name);
                    yield break;
                }

                tf.gameObject.SetActive(activate);
            }

            if (parentTf != null) {
                tf.SetParent(parentTf);
            }
            arg.Result = tf;
        }

        /// <summary>
        /// 풀에서 프리팹을 가져온다.
        /// </summary>
        public static Transform GetPrefab(SpawnRequest arg) {
            GameObject prefab = NPreLoader.Load<GameObject>(arg.CategoryType, arg.Name);
            // This returns the loaded prefab asset's transform, not a pooled instance.
            return prefab.transform;
        }

        /// <summary>
        /// 풀에서 프리팹을 가져온다.
        /// </summary>
        public static Transform GetPrefab(ResourceCategoryType categoryType, Transform tf) {
            // It works from an instance because instances carry their prefab's exact name.
            GameObject prefab = NPreLoader.Load<GameObject>(categoryType, tf.name);
            return prefab.transform;
        }

        /// <summary>
        /// 원하는 풀의 특정 인스턴스를 뺀다.
        /// </summary>
        public static void Despawn(ResourceCategoryType categoryType, Transform tf) {
            string poolName = categoryType.ToString();

            // CreatePool creates the category pool if it is missing. A tf whose name has no queue
            // there is then rejected inside NSpawnPool.Despawn with an error log.
            NSpawnPool pool = CreatePool(poolName);
            if (pool == null) {
                return;
            }

            pool.Despawn(tf);
        }

        /// <summary>
        /// 이펙트 생성(이미지 리소스 경로에서 편하게.)
        /// </summary>
        public static Transform SpawnEffect(string resourceName) {
            // A null or empty name returns null without touching any pool.
            if (string.IsNullOrEmpty(resourceName)) {
                return null;
            }

            var spawnRequest = new SpawnRequest();
            spawnRequest.CategoryType = ResourceCategoryType.Effect;
            spawnRequest.Name = resourceName;
            return Spawn(spawnRequest);
        }

        /// <summary>
        /// 이펙트 생성(이미지 리소스 경로에서 편하게.)
        /// </summary>
        public static IEnumerator ProcessSpawnEffect(string resourceName, System.Action<Transform> result, bool activate = true) {
            // The nested spawn runs on the singleton, so without it the coroutine ends and result
            // is never invoked.
            if (Instance == null) {
                yield break;
            }

            var spawnRequest = new SpawnRequest();
            spawnRequest.CategoryType = ResourceCategoryType.Effect;
            spawnRequest.Name = resourceName;
            yield return Instance.StartCoroutine(ProcessSpawn(spawnRequest, null, activate));

            Transform tf = spawnRequest.Result;

            // Disable TrailRenderer
            if (tf != null) {
                UnityUtility.DisableTrailRenderersInChildren(tf);
            }

            // This is invoked with null when spawning failed, so result must be non-null and must
            // handle a null Transform.
            result.Invoke(spawnRequest.Result);
            
            DebugEmpty.LogFormat("NPoolManager.ProcessSpawnEffect({0})", tf != null ? tf.name : resourceName);
        }

        /// <summary>
        /// 이펙트 숨김(이미지 리소스 경로에서 편하게.)
        /// </summary>
        public static void DespawnEffect(Transform tf) {
            // Disable TrailRenderer
            UnityUtility.DisableTrailRenderersInChildren(tf);

            // Effects always go back to the Effect category pool.
            Despawn(ResourceCategoryType.Effect, tf);

            DebugEmpty.LogFormat("NPoolManager.DespawnEffect({0})", tf.name);
        }

        /// <summary>
        /// 풀 언로드
        /// </summary>
        public static void UnloadPool(ResourceCategoryType categoryType, string resourceName) {
            string poolName = categoryType.ToString();

            // GetPool without a parent never creates a pool, so unloading an unknown category does
            // nothing.
            NSpawnPool pool = NSpawnPool.GetPool(poolName);
            if (pool == null) {
                return;
            }

            // ClearPool destroys only the queued instances for that name and drops the queue.
            // Instances that are out at the time are not tracked; despawning them later logs an
            // error.
            pool.ClearPool(resourceName);
        }
    }
}
