/*
 * Loads assets from Resources and caches them in two tiers, keyed by category and then resource
 * name. Each category gets a LeastRecentlyUsedCache built with that category's CacheCapacity, plus
 * a plain indispensable dictionary that only ClearAllCache empties. Lookups check the
 * indispensable tier first, then the LRU tier, and only then load from the category's LoadPath
 * joined with the name. Ordinary loads store their result in the LRU tier; the
 * PreloadAsIndispensable methods fill the indispensable tier. The async variants run coroutines on
 * the singleton instance and report completion through callbacks or an AsyncHandle.
 */
namespace FenbeTia {
    using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.IO;

    using ObvaTro;

    using UnityEngine;


    /// <summary>
    /// 로드 관리자.
    /// </summary>
    public class NPreLoader : MonoSingleton<NPreLoader> {
        /// <summary>
        /// Both dictionaries share ResourceCategoryTypeComparer, which hashes a category by its
        /// integer value.
        /// </summary>
        private static readonly Dictionary<ResourceCategoryType, LeastRecentlyUsedCache<string, UnityEngine.Object>> _cache = new Dictionary<ResourceCategoryType, LeastRecentlyUsedCache<string, UnityEngine.Object>>(ResourceCategoryTypeComparer.Instance);
        /// <summary>
        /// Entries here are never removed by Load or ClearCache; only ClearAllCache clears them.
        /// </summary>
        private static readonly Dictionary<ResourceCategoryType, Dictionary<string, UnityEngine.Object>> _indispensableCache = new Dictionary<ResourceCategoryType, Dictionary<string, UnityEngine.Object>>(ResourceCategoryTypeComparer.Instance);
        
        /// <summary>
        /// NPreLoader 정적 생성자
        /// </summary>
        static NPreLoader() {
            if (Instance != null)
            {
            }
        }
        
        /// <summary>
        /// 리소스 캐시제거(캐릭터): 패치모델 전부
        /// </summary>
        /// <param name="patchedModelList"></param>
        public static void ClearModelCache(List<string> patchedModelList = null) {
            var key = ResourceCategoryType.Character;

            // Only the Character LRU tier is touched. Called with the default null list, nothing
            // is removed, and indispensable entries always stay.
            if (_cache.ContainsKey(key) && patchedModelList != null) {
                foreach (var uri in patchedModelList) {
                    _cache[key].Remove(uri);
                }
            }
        }

        /// <summary>
        /// 캐시제거: 리소스 Type 별. 
        /// </summary>
        /// <param name="key"></param>
        public static void ClearCache(ResourceCategoryType key) {
            if (_cache.ContainsKey(key)) {
                // This drops the whole LRU tier for one category; the next Load for it builds a
                // new one.
                _cache.Remove(key);
            }
        }

        /// <summary>
        /// 캐시제거: 모두.
        /// </summary>
        public static void ClearAllCache() {
            _cache.Clear();
            _indispensableCache.Clear();
        }

        /// <summary>
        /// 리소스 동기로딩
        /// </summary>
        /// <param name="categoryType"></param>
        /// <param name="resourceName"></param>
        /// <returns></returns>
        public static T Load<T>(ResourceCategoryType categoryType, string resourceName) where T : UnityEngine.Object {
            if (string.IsNullOrEmpty(resourceName)) {
                DebugEmpty.LogErrorFormat("Load<{0}>({1}, null) is failed - resourceName is empty", typeof(T).Name, categoryType);
                return null;
            }

            UnityEngine.Object cachedObject = null;

            // 필수 리소스 체크
            if (_indispensableCache.ContainsKey(categoryType)) {
                if (_indispensableCache[categoryType].TryGetValue(resourceName, out cachedObject)) {
                    // The caches are keyed by name only, so an entry cached as one type and read
                    // back as another gives null from the `as` cast.
                    return cachedObject as T;
                }
            }

            // 캐시 체크.
            if (_cache.ContainsKey(categoryType)) {
                if (_cache[categoryType].TryGetValue(resourceName, out cachedObject)) {
                    return cachedObject as T;
                }
            }

            // The Table indexer throws KeyNotFoundException for a category with no row in the
            // table.
            NResourceCategory category = NResourceCategory.Table[categoryType];

            // 로딩.
            T resource = LoadInternal<T>(category, resourceName);

            // 캐시에 추가.
            if (!_cache.ContainsKey(categoryType)) {
                // Each category's LRU tier is created lazily on its first miss, with that
                // category's CacheCapacity.
                _cache[categoryType] = new LeastRecentlyUsedCache<string, UnityEngine.Object>(category.CacheCapacity);
            }

            // The result is passed to Set even when loading failed and it is null.
            _cache[categoryType].Set(resourceName, resource);

            return resource;
        }

        /// <summary>
        /// 필수 리소스로 사전 로드 (처음 로드 이후로는 캐시에 저장되지 않고, 영원히 보관되는 캐시에 담김!!)
        /// </summary>
        /// <param name="categoryType"></param>
        /// <param name="resourceName"></param>
        public static void PreloadAsIndispensable<T>(ResourceCategoryType categoryType, string resourceName) where T : UnityEngine.Object {
            if (string.IsNullOrEmpty(resourceName)) {
                DebugEmpty.LogErrorFormat("PreloadAsIndispensable<{0}>({1}, null) is failed - resourceName is empty", typeof(T).Name, categoryType);
                return;
            }

            UnityEngine.Object cachedObject = null;

            // 필수 캐시 체크.
            if (_indispensableCache.ContainsKey(categoryType)) {
                if (_indispensableCache[categoryType].TryGetValue(resourceName, out cachedObject)) {
                    // An existing indispensable entry is kept as is; nothing is reloaded.
                    return;
                }
            }

            NResourceCategory category = NResourceCategory.Table[categoryType];

            // 로딩.
            var obj = LoadInternal<T>(category, resourceName);

            // 필수 리소스 캐시에 추가.
            if (!_indispensableCache.ContainsKey(categoryType)) {
                _indispensableCache[categoryType] = new Dictionary<string, UnityEngine.Object>();
            }

            // This stores the result even when it is null and overwrites any earlier value for the
            // name.
            _indispensableCache[categoryType][resourceName] = obj;
        }

        /// <summary>
        /// Loading always goes through Resources.Load; category.LoadType appears only in the
        /// failure log.
        /// </summary>
        private static T LoadInternal<T>(NResourceCategory category, string resourceName) where T : UnityEngine.Object {
            if (string.IsNullOrEmpty(resourceName)) {
                DebugEmpty.LogErrorFormat("LoadInternal<{0}>() is failed - resourceName is empty", typeof(T).Name);
                return null;
            }

            if (category == null) {
                DebugEmpty.LogErrorFormat("LoadInternal<{0}>(null, {1}) is failed - NResourceCategory is null", typeof(T).Name, resourceName);
                return null;
            }

            // For example, a LoadPath of "Prefabs/Effects" and the name "Spark" load
            // "Prefabs/Effects/Spark".
            string loadPath = AppendSeparator(category.LoadPath) + resourceName;
            T resource = Resources.Load<T>(loadPath);
            if (resource == null) {
                DebugEmpty.LogErrorFormat("LoadInternal<{0}>({1}, {2}) is failed - not exist resource in {3}", typeof(T).Name, category.Type, resourceName, category.LoadType);
                return null;
            }

            DebugEmpty.LogFormat("LoadInternal<{0}>({1}, {2})", typeof(T).Name, category.Type, resourceName);
            return resource;
        }

        /// <summary>
        /// 해당 리소스 타입으로 캐싱된 리소스가 존재 하는지 여부
        /// </summary>
        /// <param name="categoryType"></param>
        /// <returns></returns>
        public static bool HasCache(ResourceCategoryType categoryType)
        {
            // This is true whenever a category entry exists, even if it is empty. ClearModelCache,
            // for instance, removes names but keeps the category.
            return _indispensableCache.ContainsKey(categoryType) || _cache.ContainsKey(categoryType);
        }

        public static bool IsAlreadyCaching(ResourceCategoryType categoryType, string resourceName)
        {
            UnityEngine.Object cachedObject = null;

            if (_indispensableCache.ContainsKey(categoryType)) {
                if (_indispensableCache[categoryType].TryGetValue(resourceName, out cachedObject)) {
                    return true;
                }
            }
            if (_cache.ContainsKey(categoryType)) {
                if (_cache[categoryType].TryGetValue(resourceName, out cachedObject)) {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// 리소스 비동기로딩
        /// </summary>
        /// <param name="categoryType"></param>
        /// <param name="resourceName"></param>
        /// <param name="onCompleted"></param>
        /// <returns></returns>
        public static IEnumerator LoadAsync<T>(ResourceCategoryType categoryType, string resourceName, Action<T> onCompleted = null) where T : UnityEngine.Object {
            // Without the singleton the coroutine ends at once and onCompleted is never invoked.
            if (Instance == null) {
                yield break;
            }

            // The table is read before the cache checks, so an unknown category throws even when
            // the asset is cached.
            NResourceCategory category = NResourceCategory.Table[categoryType];

            UnityEngine.Object cachedObject = null;

            // 필수 캐시 체크.
            if (_indispensableCache.ContainsKey(categoryType)) {
                if (_indispensableCache[categoryType].TryGetValue(resourceName, out cachedObject)) {
                    if (onCompleted != null) {
                        onCompleted.Invoke(cachedObject as T);
                    }

                    yield break;
                }
            }

            // 캐시 체크.
            if (_cache.ContainsKey(categoryType)) {
                if (_cache[categoryType].TryGetValue(resourceName, out cachedObject)) {
                    if (onCompleted != null) {
                        onCompleted.Invoke(cachedObject as T);
                    }

                    yield break;
                }
            }

            T resource = null;

            // The nested coroutine always calls back, with null on failure, so resource is set
            // before the lines below run.
            yield return LoadAsyncInternal<T>(category, resourceName, asset =>
            {
                resource = asset;
            });

            // 캐시에 추가.
            if (!_cache.ContainsKey(categoryType)) {
                _cache[categoryType] = new LeastRecentlyUsedCache<string, UnityEngine.Object>(category.CacheCapacity);
            }

            // As in Load, a failed (null) result is also stored in the LRU tier.
            _cache[categoryType].Set(resourceName, resource);

            if (onCompleted != null) {
                // onCompleted gets the result even when it is null, so callers must handle a
                // failed load.
                onCompleted.Invoke(resource);
            }
        }

        public static AsyncHandle PreloadAsync<T>(ResourceCategoryType categoryType, string resourceName, Action<T> argOnLoaded) where T : UnityEngine.Object {
            var handle = new AsyncHandle();

            if (Instance == null) {
                // With no singleton the returned handle is already completed and argOnLoaded is
                // never called.
                return handle.Complete();
            }

            Instance.StartCoroutine(LoadAsync<T>(categoryType, resourceName, result =>
            {
                if (argOnLoaded != null) {
                    argOnLoaded.Invoke(result);
                }
                // The handle completes only after argOnLoaded has run, so anything waiting on it
                // sees the callback's effects.
                handle.Complete();
            }));

            return handle;
        }

        /// <summary>
        /// 필수 리소스로 사전 로드
        /// </summary>
        public static AsyncHandle PreloadAsIndispensableAsync<T>(ResourceCategoryType categoryType, string resourceName) where T : UnityEngine.Object {
            var handle = new AsyncHandle();

            if (Instance == null) {
                return handle.Complete();
            }

            UnityEngine.Object cachedObject;

            // 필수 캐시 체크.
            if (_indispensableCache.ContainsKey(categoryType)) {
                // Only the indispensable tier is checked. An asset already in the LRU tier is
                // loaded again, and the new copy is stored here.
                if (_indispensableCache[categoryType].TryGetValue(resourceName, out cachedObject)) {
                    return handle.Complete();
                }
            }

            var category = NResourceCategory.Table[categoryType];
            Instance.StartCoroutine(LoadAsyncInternal<T>(category, resourceName, asset =>
            {
                T resource = null;
                resource = asset;

                // 필수 리소스 캐시에 추가.
                if (!_indispensableCache.ContainsKey(categoryType)) {
                    _indispensableCache[categoryType] = new Dictionary<string, UnityEngine.Object>();
                }

                // The result is stored even when it is null, and the handle is completed either
                // way.
                _indispensableCache[categoryType][resourceName] = resource;

                handle.Complete();
            }));

            return handle;
        }

        /// <summary>
        /// 로딩처리 코루틴
        /// </summary>
        private static IEnumerator LoadAsyncInternal<T>(NResourceCategory category, string resourceName, System.Action<T> onCompleted) where T : UnityEngine.Object {
            T resource = null;

            string path = AppendSeparator(category.LoadPath) + resourceName;

            var request = Resources.LoadAsync<T>(path);
            // The request is polled once per frame until Unity reports it done.
            while (!request.isDone) {
                yield return null;
            }

            resource = request.asset as T;

            if (resource != null) {
                DebugEmpty.LogFormat("LoadAsyncInternal<{0}>({1}, {2})", typeof(T).Name, category.Type, resourceName);
            }

            // This is always invoked with the asset or null; only a successful load is logged.
            onCompleted(resource);
        }

        /// <summary>
        /// 경로구분자 '/'를 맨 뒤에 붙여주는 함수(이미 맨 뒤에 있는 경우 그대로 반환된다.) 
        /// </summary>
        /// <param name="str">대상 문자열보다.</param>
        /// <returns>알맞게 수정된 문자열</returns>
        private static string AppendSeparator(string str)
        {
            // Only '/' counts as a trailing separator. A null or empty
            // path comes back unchanged, so the resource resolves at the Resources root.
            if (string.IsNullOrEmpty(str) || str[str.Length - 1] == '/')
                return str;

            // For example, "Prefabs" becomes "Prefabs/", while "Prefabs/" is returned unchanged by
            // the check above.
            return str + '/';

        }

        public void OnSceneChanged(string sceneName)
        {
        }
    }

    /// <summary>
    /// This compares categories by value and hashes them by their integer, e.g. Effect hashes to 4.
    /// </summary>
    [Serializable]
    public class ResourceCategoryTypeComparer : IEqualityComparer<ResourceCategoryType> {
        internal static readonly ResourceCategoryTypeComparer Instance = new ResourceCategoryTypeComparer();

        public bool Equals(ResourceCategoryType x, ResourceCategoryType y) {
            return x == y;
        }

        public int GetHashCode(ResourceCategoryType obj) {
            return (int)obj;
        }
    } 


}
