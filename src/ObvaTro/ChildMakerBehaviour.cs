/*
 * Generic form of the child maker: the serialized prefab is itself a T, so clones come back
 * already typed and need no component lookup on creation, while GetChild still looks T up on the
 * child.
 */
using UnityEngine;

namespace ObvaTro
{
	public class ChildMakerBehaviour<T> : CachedMonoBehaviour where T : MonoBehaviour
	{
		[SerializeField]
		private T m_prefabChild = default(T);

		/// <summary>
		/// Vector2.zero converts implicitly, so the backup starts at the origin until
		/// BackupPosition runs.
		/// </summary>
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
			// Reverse order keeps the remaining indexes valid while children are detached and
			// destroyed.
			for (int iChildIndex=transform.childCount-1; iChildIndex>=0; iChildIndex--)
			{
				Transform childTrans = transform.GetChild(iChildIndex);
				childTrans.SetParent(null);
				Destroy(childTrans.gameObject);
			}
		}

		public T CreateChild() {
			T prefabChild = Instantiate<T>(m_prefabChild);
			if (prefabChild == null)
			{
				return null;
			}
			
			prefabChild.transform.SetParent(transform, false);
			
			return prefabChild;
		}

		public T CreateChild(T argPrefab)
		{
			if (argPrefab == null)
			{
				return null;
			}
			T child = Instantiate<T>(argPrefab);
			// Checked separately from the prefab so that SetParent is not called on a null clone.
			if (child == null)
			{
				return null;
			}

			child.transform.SetParent(transform, false);
			
			return child;
		}

		public T GetChild(int index) {
			// Out-of-range indexes, including any index when there are no children, return null
			// instead of throwing.
			if (index < 0 || index >= transform.childCount)
				return null;
			
			return transform.GetChild(index).GetComponent<T>();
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
		public static ChildMakerBehaviour<T> CreateChildMaker(GameObject argObject, T argPrefab)
		{
			if (argObject == null || argPrefab == null)
			{
				return null;
			}
			
			ChildMakerBehaviour<T> childMaker = argObject.AddComponent<ChildMakerBehaviour<T>>();
			childMaker.m_prefabChild = argPrefab;
			
			return childMaker;
		}
	}
}
