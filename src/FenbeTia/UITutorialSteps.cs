/*
 * Instantiates tutorial step prefabs under this object once their open conditions hold, checking
 * at Start and on every tutorial step or game state change. Each prefab that is instantiated is
 * removed from the list, so it spawns at most once for this component.
 */
using System.Collections.Generic;
using UnityEngine;
using ObvaTro;

namespace FenbeTia
{
	public class UITutorialSteps : CachedMonoBehaviour
	{
		[SerializeField] private List<UITutorialStep> m_lstStepPrefabs = new List<UITutorialStep>();
		private List<UITutorialStep> m_lstActives = new List<UITutorialStep>();

		private void ActiveSteps()
		{
			m_lstActives.Clear();

			for (int i = 0, iend = m_lstStepPrefabs.Count; i < iend; ++i)
			{
				// Conditions are read from the prefab asset itself, whose serialized fields define
				// them.
				if (m_lstStepPrefabs[i] == null || m_lstStepPrefabs[i].isOpenCondition == false)
					continue;
				
				m_lstActives.Add(m_lstStepPrefabs[i]);
			}
			
			// Matches are gathered first and instantiated here, because removing from
			// m_lstStepPrefabs inside the first loop would shift entries and skip some.
			for (int i = 0, iend = m_lstActives.Count; i < iend; ++i)
			{
				var prefab = m_lstActives[i];
				if( prefab == null )
					continue;
				
				Instantiate(prefab, transform);
				m_lstStepPrefabs.Remove(prefab);
			}
			
			m_lstActives.Clear();
		}

		private void OnTutorialStep(int argStep)
		{
			ActiveSteps();
		}

		private void OnGameState(GameState argState)
		{
			ActiveSteps();
		}

		private void OnDestroy()
		{
			TutorialManager.onStep.Delete(OnTutorialStep);
			NGameController.onGameState.Delete(OnGameState);
		}

		private void Start()
		{
			TutorialManager.onStep.Add(OnTutorialStep);
			NGameController.onGameState.Add(OnGameState);
			
			ActiveSteps();
		}
		
	}
}
