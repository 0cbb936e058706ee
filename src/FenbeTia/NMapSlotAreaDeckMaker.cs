/*
 * On Awake, this adds a deck slot marker under each non-null hero, tower and captain transform of
 * the NMapSetInstance on the same object. Each marker is given its deck type and its array index
 * as the slot index.
 */
using UnityEngine;

namespace FenbeTia
{
	[RequireComponent (typeof (NMapSetInstance))]
	public class NMapSlotAreaDeckMaker : MonoBehaviour
	{
		[SerializeField] private NMapSlotAreaDeck m_prefabSlotArea = null;

		/// <summary>
		/// 컴포넌트를 넣어준다
		/// </summary>
		/// <param name="argTransforms">Argument transforms.</param>
		/// <param name="argPrefab">Argument prefab.</param>
		/// <param name="argDeckType">DeckType</param>
		private static void AddSlotComponent (Transform[] argTransforms, NMapSlotAreaDeck argPrefab, DECK_TYPE argDeckType)
		{
			if (argTransforms == null || argPrefab == null)
				return;

			// A null entry is skipped without renumbering, so each marker's slot index stays equal
			// to its position in the array.
			for (int i = 0, j = argTransforms.Length; i < j; i++)
			{
				if (argTransforms[i] == null)
					continue;

				NMapSlotAreaDeck slotObj = Instantiate (argPrefab, argTransforms[i]);
				if (slotObj == null)
					continue;

				slotObj.Initialize (argDeckType, i);
			}
		}


		#region ----- MonoBehaviour -----
		private void Awake ()
		{
			NMapSetInstance instance = GetComponent<NMapSetInstance> ();
			if (instance != null)
			{
				AddSlotComponent (instance.heroTransforms, m_prefabSlotArea, DECK_TYPE.HERO);
				AddSlotComponent (instance.towerTransforms, m_prefabSlotArea, DECK_TYPE.TOWER);
				AddSlotComponent (instance.captainTransforms, m_prefabSlotArea, DECK_TYPE.CAPTAIN);
			}
		}

		#endregion
	}
}
