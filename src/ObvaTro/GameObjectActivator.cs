/*
 * Switches on two serialized groups of objects, one during Awake and the other during Start, using
 * SetActiveAll.
 */
using UnityEngine;

namespace ObvaTro
{
	public class GameObjectActivator : CachedMonoBehaviour
	{
		[SerializeField] GameObject[] m_objAwakes = null;
		[SerializeField] GameObject[] m_objStarts = null;

		private void Awake()
		{
			m_objAwakes.SetActiveAll(true);
		}

		private void Start()
		{
			m_objStarts.SetActiveAll(true);
		}
	}
}
