/*
 * Holds one table row per resource category, read from a JSON table when the type is first used
 * and exposed through Table. Each row stores separate load types and paths for editor, mobile and
 * desktop players, and the two JsonIgnore properties pick the one for the running platform.
 */
namespace FenbeTia {
	using System.Collections.Generic;

	using Newtonsoft.Json;

	using UnityEngine;



	public class NResourceCategory : TableBaseType<ResourceCategoryType, NResourceCategory> {
		static NResourceCategory() {
			LoadTable("tables/ResourceCategoryTable.json", true);
		}

        public static IDictionary<ResourceCategoryType, NResourceCategory> Table {
			get { return s_table; }
		}


		/// <summary>
		/// NPreLoader passes this value to the LRU cache it creates for the category.
		/// </summary>
		public int CacheCapacity; // 캐시 전용!
		public ResourceLoadType EditorLoadType;
		public string EditorLoadPath;
		public ResourceLoadType MobileLoadType;
		public string MobileLoadPath;
		public ResourceLoadType PcLoadType;
		public string PcLoadPath;
		public string Extension = ".prefab";
		public string SceneName;


		[JsonIgnore]
		public ResourceLoadType LoadType {
			get {
				// The editor is checked first, so editor runs always use the editor settings.
				if (Application.isEditor) {
					return EditorLoadType;
				}

				if (Application.isMobilePlatform) {
					return MobileLoadType;
				}

				if (Application.platform == RuntimePlatform.OSXPlayer ||
					Application.platform == RuntimePlatform.WindowsPlayer||
					Application.platform == RuntimePlatform.LinuxPlayer)
				{
					return PcLoadType;
				}

				// Platforms that match none of the checks get None.
				return ResourceLoadType.None;
			}
		}

		[JsonIgnore]
		public string LoadPath {
			get {
				string path = string.Empty;

				// Unlike LoadType, this does not return early; each match overwrites path, and an
				// unmatched platform keeps the empty string.
				if (Application.isEditor) {
					path = EditorLoadPath;
				}

				if (Application.isMobilePlatform) {
					path = MobileLoadPath;
				}

				if (Application.platform == RuntimePlatform.OSXPlayer ||
					Application.platform == RuntimePlatform.WindowsPlayer ||
					Application.platform == RuntimePlatform.LinuxPlayer)
				{
					path = PcLoadPath;
				}

				// Asset bundle paths are returned raw; all other paths go through
				// ReplaceSeparatorChar.
				if (LoadType == ResourceLoadType.AssetBundle || LoadType == ResourceLoadType.AssetBundleEach) {
					return path;
				}

				return ReplaceSeparatorChar(path);
			}
		}
	}
}
