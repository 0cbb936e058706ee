/*
 * Clones serialized prefabs as children of this object, one list in Awake and one in Start. Null
 * lists and null entries are skipped, and each remaining entry yields one clone.
 */
using UnityEngine;

namespace ObvaTro
{
	public class GameObjectInstantiater : CachedMonoBehaviour
	{
		[SerializeField] GameObject[] m_objAwakes = null;
		[SerializeField] GameObject[] m_objStarts = null;

		private void Awake()
		{
			if (m_objAwakes != null)
			{
				for (int i = 0; i < m_objAwakes.Length; ++i)
				{
					if (m_objAwakes[i] != null)
						Instantiate(m_objAwakes[i], transform);
				}
			}
		}

		private void Start()
		{
			if (m_objStarts != null)
			{
				for (int i = 0; i < m_objStarts.Length; ++i)
				{
					if (m_objStarts[i] != null)
						Instantiate(m_objStarts[i], transform);
				}
			}
		}
	}

}
