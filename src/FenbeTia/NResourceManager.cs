/*
 * Static helpers that load assets, components, sprites and instances through NPreLoader, so every
 * call shares its two-tier cache. The Process* methods are coroutine versions that pass results to
 * callbacks. It also reads text assets from Resources, optionally running them through
 * AesEncryptor.
 */
namespace FenbeTia {
	using System.Collections;

	using ObvaTro;

    using UnityEngine;

	/// <summary>
	/// 리소스 관리자.
	/// </summary>
	public class NResourceManager : MonoBehaviour {

		/// <summary>
		/// 리소스 로딩(리소스 타입, 리소스 경로)(컴포넌트 포함)
		/// </summary>
		public static T Load<T>(ResourceCategoryType categoryType, string resourceName) where T : Object {	
			return NPreLoader.Load<T>(categoryType, resourceName);
        }

		/// <summary>
        /// 리소스 컴포넌트 자동 로딩(리소스 타입, 컴포넌트, 리소스 경로)
		/// </summary>
		public static T LoadComponent<T>(ResourceCategoryType categoryType, string resourceName) where T : Object {
			GameObject go = NPreLoader.Load<GameObject>(categoryType, resourceName);
			// This returns the component on the cached prefab asset itself, not on an instance.
			return go.GetComponent<T>();
        }

		/// <summary>
		/// 객체 로딩 코루틴
		/// </summary>
		public static IEnumerator ProcessLoad<T>(ResourceCategoryType categoryType, string resourceName, System.Action<T> completed) where T : Object {
			// A null completed is allowed because LoadAsync checks it before invoking.
			yield return NPreLoader.LoadAsync<T>(categoryType, resourceName, completed);
        }

		/// <summary>
        /// 컴포넌트 객체 로딩 코루틴 (ResourceInfo 이용)
		/// </summary>
		public static IEnumerator ProcessLoadComponent<T>(ResourceCategoryType categoryType, string resourceName, System.Action<T> completed) where T:Object {
            GameObject go = null;

			yield return NPreLoader.LoadAsync<GameObject>(categoryType, resourceName, asset => 
			{ 
				go = asset;
			});

            // The component is read only when a callback is given. A failed load leaves go null at
            // this point.
            if (completed != null)
                completed(go.GetComponent<T>());
        }

        /// <summary>
        /// 스프라이트 리소스 로딩.
        /// </summary>
        public static Sprite LoadSprite(ResourceCategoryType categoryType, string resourceName) {
            var sprite = Load<Sprite>(categoryType, resourceName);

            // NPreLoader already logs a failed load; this adds a sprite-specific error on top.
            if (sprite == null) {
                DebugEmpty.LogErrorFormat("LoadSprite(Category={0}, Resource={1}) is Failed!", categoryType, resourceName);
                return null;
            }

            return sprite;
        }

        /// <summary>
        /// 스프라이트 리소스 비동기 로딩.
        /// </summary>
        public static IEnumerator ProcessLoadSprite(ResourceCategoryType categoryType, string resourceName, System.Action<Sprite> completed) {
            Sprite sprite = null;
            yield return ProcessLoad<Sprite>(categoryType, resourceName, result =>
            {
                sprite = result;
            });

            if (sprite == null) {
                DebugEmpty.LogErrorFormat("ProcessLoadSprite(Category={0}, Resource={1})is Failed.", categoryType, resourceName);
                // completed is always invoked, with null on failure, so it must not be null.
                completed(null);
                yield break;
            }

            completed(sprite);
        }

        /// <summary>
        /// 리소스 인스턴스 생성
        /// </summary>
		public static T Instantiate<T>(ResourceCategoryType categoryType, string resourceName) where T : Object {
			GameObject go = Load<GameObject>(categoryType, resourceName);
			if (go == null) {
				return null;
			}
			
			// Instantiating a component clones its whole GameObject and returns the matching
			// component on the clone.
			return typeof(T) == typeof(GameObject) ? Instantiate(go) as T : Instantiate(go.GetComponent<T>());
        }

        /// <summary>
        /// 리소스 인스턴스 비동기 생성
        /// </summary>
        public static IEnumerator ProcessInstantiate<T>(ResourceCategoryType categoryType, string resourceName, System.Action<T> completed) where T : Object {
			T prefabGo = null;
			// T is loaded directly as the asset type here, unlike Instantiate<T>, which always
			// loads a GameObject first.
			yield return ProcessLoad<T>(categoryType, resourceName, result => { prefabGo = result; });
			if (prefabGo == null) {
				// On a failed load the coroutine ends without calling completed.
				yield break;
			}

			T instance = Instantiate(prefabGo);
            completed(instance);
        }
		

		/// <summary>
		/// JSON 형태 리소스 로딩.
		/// </summary>
		private static string LoadGameDataFileFromResources(string dataName) {
			// Game data lives under "Tables/" and is always read as encrypted.
			string assetPath = "Tables/" + dataName + ".json";
			return LoadFileFromResources(assetPath, true);
        }

		public static string LoadFileFromResources(string fileName, bool isEncrypted = false) {
            TextAsset textAsset = Resources.Load(fileName, typeof (TextAsset)) as TextAsset;
			if (textAsset == null) {
				// A missing asset gives an empty string, not null.
				return string.Empty;
			}

			if (isEncrypted) {
				return AesEncryptor.DecryptString(textAsset.text);
			}

			return textAsset.text;
        }
    }
}
