/*
 * Clones a serialized prefab under its own transform, fetches children by index as a component
 * type, removes all children, and saves or restores its local position. CreateChildMaker attaches
 * it at runtime and assigns the prefab that CreateChild<T>() clones.
 */
using UnityEngine;

namespace ObvaTro
{
	public class ChildMaker : CachedMonoBehaviour
	{
		[SerializeField]
		private GameObject m_prefabChild;
		
		private Vector3 m_posBackup = Vector2.zero;

		//========================================
		// property
		//========================================
		public int childCount {
			get {
				return transform.childCount;
			}
		}

		//========================================
		// public
		//========================================
		public void ClearChildren()
		{
			// Runs from the last index down because each detach shifts the later children's
			// indexes.
			for (int iChildIndex=transform.childCount-1; iChildIndex>=0; iChildIndex--)
			{
				Transform childTrans = transform.GetChild(iChildIndex);
				// Detaching first makes childCount drop at once, since Destroy only takes effect
				// later in the frame.
				childTrans.SetParent(null);
				Destroy(childTrans.gameObject);
			}
		}
		
		public T CreateChild<T>() where T : MonoBehaviour
		{
			GameObject prefabChild = Instantiate<GameObject>(m_prefabChild);
			if (prefabChild == null)
			{
				return null;
			}
			// Passing false keeps the prefab's local position, rotation and scale relative to this
			// parent.
			prefabChild.transform.SetParent(transform, false);
			
			// Yields null when the clone lacks a T, though the clone stays attached.
			return prefabChild.GetComponent<T>();
		}
	
		public T GetChild<T>(int index) where T : MonoBehaviour
		{
			if (index < 0 || index >= transform.childCount)
				return null;

			return transform.GetChild(index).GetComponent<T>();
		}
		
		public T CreateChild<T>(T argPrefab) where T : MonoBehaviour
		{
			if (argPrefab == null)
			{
				return null;
			}
			T child = Instantiate<T>(argPrefab);
			if (child != null) {
				child.transform.SetParent(transform, false);
			}
			
			return child;
		}
		
		public void BackupPosition()
		{
			m_posBackup = transform.localPosition;
		}
		
		public void RestorePosition()
		{
			transform.localPosition = m_posBackup;
		}
		
		//========================================
		// static func
		//========================================
		public static ChildMaker CreateChildMaker(GameObject argObject, GameObject argPrefab)
		{
			if (argObject == null || argPrefab == null)
			{
				return null;
			}
			
			ChildMaker childMaker = argObject.AddComponent<ChildMaker>();
			childMaker.m_prefabChild = argPrefab;
			
			return childMaker;
		}
	}
}
