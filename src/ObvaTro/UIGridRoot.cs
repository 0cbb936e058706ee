/*
 * Manages a list of UI items cloned from a template child under a layout parent, with an optional
 * ScrollRect that is reset when items are cleared. InitGrid takes the template's parent as the
 * grid root and hides the template. Item indices passed to GetItem and DeleteItem are therefore
 * offset by one, to skip the template, which is expected to be child 0. Several UIGridRoot
 * components on one GameObject let CreateItem pick a template by component type.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace ObvaTro
{
	public class UIGridRoot : MonoBehaviour
	{
		[SerializeField]
		private ScrollRect m_scrollRect = null;

		#region Variables
		/// <summary>
		/// Template item. Its parent becomes the grid root, and the template itself is deactivated
		/// and is never counted as an item.
		/// </summary>
		[SerializeField]
		private GameObject m_objGridItem = null;
		private Transform m_transGridRoot = null;
		private RectTransform m_rectTransGridRoot = null;
		private GridLayoutGroup m_gridLayout = null;
		#endregion

		#region Properties
		/// <summary>
		/// Root grid's transform.
		/// </summary>
		public Transform transformRoot
		{
			get
			{
				return m_transGridRoot;
			}
		}
		/// <summary>
		/// Root grid's rect transform.
		/// </summary>
		public RectTransform rectTransformRoot
		{
			get
			{
				return m_rectTransGridRoot;
			}
		}
		/// <summary>
		/// Root grid's layout.
		/// </summary>
		public GridLayoutGroup gridLayout
		{
			get
			{
				return m_gridLayout;
			}
		}
		/// <summary>
		/// Number of grid items.
		/// </summary>
		public int itemCount
		{
			get
			{
				if(m_transGridRoot == null)
				{
					return 0;
				}
				// Subtracts one for the template child. Max keeps the result at 0 when the root
				// has no children.
				return Mathf.Max(0, m_transGridRoot.childCount - 1);
			}
		}
		#endregion

		#region GridLayout
		/// <summary>
		/// Searchs a component of the index item.
		/// </summary>
		public T GetItem<T>(int iIndex) where T : MonoBehaviour
		{
			if (m_transGridRoot == null)
			{
				return null;
			}

			// The +1 skips the template at child 0, so item 0 is the first clone.
			Transform trnsItem = m_transGridRoot.GetChild(iIndex + 1);
			if (trnsItem == null)
			{
				return null;
			}
			return trnsItem.GetComponent<T>();
		}

		/// <summary>
		/// Creats a new item and sets it as a child.
		/// The parent component type is always UIGridRoot.
		/// </summary>
		public T CreateItem<T>(bool bIncludeAllChildren = true) where T : MonoBehaviour
		{
			GameObject tmpGrid = this.CreateItem(typeof(T), bIncludeAllChildren);
			if (tmpGrid == null)
			{
				return null;
			}
			T tmpItem = null;
			if (bIncludeAllChildren)
			{
				// The component may sit on a child of the clone when children are included.
				tmpItem = tmpGrid.GetComponentInChildren<T>();
			}
			else
			{
				tmpItem = tmpGrid.GetComponent<T>();
			}
			// A clone that lacks the requested component is destroyed, and the method returns
			// null.
			if (tmpItem == null)
			{
				GameObject.Destroy(tmpGrid);
				tmpGrid = null;
			}
			return tmpItem;
		}

		/// <summary>
		/// Creats a new item and sets it as a child.
		/// The parent component type is always UIGridRoot.
		/// </summary>
		public GameObject CreateItem(System.Type type = null, bool bIncludeAllChildren = true)
		{
			int iIndex = -1;
			// Each UIGridRoot on this GameObject can hold a different template. The type search
			// picks the first one whose template carries that component.
			UIGridRoot[] tmpRoots = GetComponents<UIGridRoot>();

			if (type != null)
			{
				for (int i = 0; i < tmpRoots.Length; ++i)
				{
					Component tmpComponent = tmpRoots[i].m_objGridItem.GetComponent(type);
					if (tmpComponent != null)
					{
						iIndex = i;
						break;
					}
					else if (bIncludeAllChildren)
					{
						tmpComponent = tmpRoots[i].m_objGridItem.GetComponentInChildren(type);
						if (tmpComponent != null)
						{
							iIndex = i;
							break;
						}
					}
					else
					{
						DebugEmpty.LogError("[UIGridRoot] CreateItem: " + type.Name + " type not found.");
					}
				}
				if (iIndex == -1)
				{
					return null;
				}
			}
			else
			{
				// With no type given, the first UIGridRoot's template is used.
				iIndex = 0;
			}
			

			if (iIndex >= tmpRoots.Length)
			{
				return null;
			}
			if (tmpRoots[iIndex].m_objGridItem == null)
			{
				return null;
			}
			if (tmpRoots[iIndex].m_transGridRoot == null)
			{
				this.InitGrid();
			}

			// The clone is parented with worldPositionStays false so that it takes its layout from
			// the grid root. It is activated because the template was deactivated.
			GameObject tmpGrid = GameObject.Instantiate(tmpRoots[iIndex].m_objGridItem) as GameObject;
			tmpGrid.transform.SetParent(tmpRoots[iIndex].m_transGridRoot, false);
			tmpGrid.SetActive(true);
			return tmpGrid;
		}

		/// <summary>
		/// Delete all items except the template item.
		/// </summary>
		public void ClearItems()
		{
			if (m_transGridRoot == null)
			{
				return;
			}

			int iIndex = 0;
			// Each destroyed child is detached first, which lowers childCount immediately and lets
			// the loop end. Destroy itself takes effect later. Only index 0 is kept, and only when
			// it is the template, so any other first child is removed too.
			while (m_transGridRoot.childCount > iIndex)
			{
				Transform trnsItem = m_transGridRoot.GetChild(iIndex);
				if (iIndex == 0 && trnsItem == m_objGridItem.transform)
				{
					++iIndex;
					continue;
				}

				trnsItem.SetParent(null);
				GameObject.Destroy(trnsItem.gameObject);
			}

			ResetScrollPosition();
		}
		public void ResetScrollPosition()
		{
			if (m_scrollRect != null)
			{
				if (m_scrollRect.vertical)
				{
					// A normalized position of 0 is the bottom edge for vertical scrolling and the
					// left edge for horizontal scrolling.
					m_scrollRect.verticalNormalizedPosition = 0;
				}
				if (m_scrollRect.horizontal)
				{
					m_scrollRect.horizontalNormalizedPosition = 0;
				}
			}
		}

		/// <summary>
		/// Delete the index item.
		/// </summary>
		public void DeleteItem(int iIndex)
		{
			if (m_transGridRoot == null)
			{
				return;
			}

			// The index is shifted past the template before the range check. For example,
			// DeleteItem(0) removes child 1, and DeleteItem(2) returns without action when only
			// three children exist.
			if (m_transGridRoot.childCount <= (iIndex += 1))
			{
				return;
			}

			Transform trnsItem = m_transGridRoot.GetChild(iIndex);
			if (trnsItem == null)
			{
				return;
			}

			trnsItem.SetParent(null);
			GameObject.Destroy(trnsItem.gameObject);
		}
		#endregion

		/// <summary>
		/// Initializes the root grid.
		/// </summary>
		public void InitGrid()
		{
			// The grid root is taken from the template only once. Later calls just fill in the
			// cached RectTransform and GridLayoutGroup if they are missing.
			if (m_transGridRoot == null && m_objGridItem != null)
			{
				m_transGridRoot = m_objGridItem.transform.parent;
				m_objGridItem.SetActive(false);
			}

			if (m_transGridRoot != null)
			{
				if(m_rectTransGridRoot == null)
				{
					m_rectTransGridRoot = m_transGridRoot.GetComponent<RectTransform>();
				}
				if(m_gridLayout == null)
				{
					m_gridLayout = m_transGridRoot.GetComponent<GridLayoutGroup>();
				}
			}
		}

		/// <summary>
		/// Initialize.
		/// </summary>
		void Awake()
		{
			this.InitGrid();
		}
	}
}
