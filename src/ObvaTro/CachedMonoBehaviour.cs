/*
 * Hides the inherited gameObject and transform with properties that read the base value once and
 * return the stored reference afterward.
 */
using UnityEngine;

namespace ObvaTro
{
	public class CachedMonoBehaviour : MonoBehaviour
	{
		GameObject m_gameObject = null;
		Transform m_transform = null;
		
		//========================================
		// public
		//========================================
		public new GameObject gameObject {
			get {
				// Unity's overloaded == also counts a destroyed reference as null.
				if (m_gameObject == null)
				{
					m_gameObject = base.gameObject;
				}
				return m_gameObject;
			}
		}
		
		public new Transform transform {
			get {
				if (m_transform == null)
				{
					m_transform = base.transform;
				}
				return m_transform;
			}
		}
	}
}
