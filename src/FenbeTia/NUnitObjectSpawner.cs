/*
 * Declares two plain data holders. SpawnRequest names a resource category and name and has a slot
 * for the resulting Transform. ResourceInfo pairs a category and name with a count, defaulting to
 * 1.
 */
using ObvaTro;
using UnityEngine;

namespace FenbeTia
{
	public class SpawnRequest
	{
		public ResourceCategoryType CategoryType;
		public string Name;
		public Transform Result;
	}

	public class ResourceInfo
	{
		public ResourceCategoryType CategoryType;
		public string ResourceName;
		public int Count;

		public ResourceInfo(ResourceCategoryType categoryType = ResourceCategoryType.None, string resourceName = "", int count = 1)
		{
			this.CategoryType = categoryType;
			this.ResourceName = resourceName;
			this.Count = count;
		}
	}
}
