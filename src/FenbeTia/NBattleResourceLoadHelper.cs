/*
 * Keeps a fixed table of extra battle resources: attack objects, shadow effects and a summon
 * effect. It provides a coroutine that requests an indispensable GameObject preload for each
 * entry, one entry per frame, and then waits on the group that collects all the requests.
 * ExtraObjectsCount reports the table length, which is five entries.
 */
using UnityEngine;
using System.Collections;
using ObvaTro;

namespace FenbeTia
{
	public class NBattleResourceLoadHelper : MonoBehaviour
	{
		//======================================================================
		// Static
		//======================================================================
		static ResourceInfo[] _extraResourceInfos = new ResourceInfo[]
		{
			new ResourceInfo(ResourceCategoryType.AttackObject, "AttackSphere", 5),
			new ResourceInfo(ResourceCategoryType.AttackObject, "AttackBox", 15),
			new ResourceInfo(ResourceCategoryType.Effect, NConstant.Asset.GetShadowName(true), 10),
			new ResourceInfo(ResourceCategoryType.Effect, NConstant.Asset.GetShadowName(false), 10),
			new ResourceInfo(ResourceCategoryType.Effect, "summon_explosion", 1),
		};
		public static int ExtraObjectsCount { get { return _extraResourceInfos.Length; } }

		static IEnumerator ProcessPreloadExtraObjects()
		{
			var handle = new AsyncGroupHandle();
			// Each entry gets one preload request, and the loop yields a frame between requests.
			for (int i = 0, iCount = _extraResourceInfos.Length; i < iCount; i++)
			{
				handle.Add(NPreLoader.PreloadAsIndispensableAsync<GameObject>(_extraResourceInfos[i].CategoryType, _extraResourceInfos[i].ResourceName));
				yield return null;
			}

			// Resumes only once the group handle holding all the requests reports through Wait.
			yield return handle.Wait();
		}

		public static bool PreloadMainDeckCompleted
		{ 
			get; private set;
		}

		//==============================================================================
		// Override
		//==============================================================================
		void Start() 
		{
		}
		
		void Update() 
		{
		}
	}
}
