/*
 * Keeps a static, most-recent-first list of enabled UIFocusObject instances, so that the Escape
 * key reaches the newest one first. OnEnable moves an object to the front, and OnDisable and
 * OnDestroy remove it. ProcessEscapeObjects walks the list from the front and stops at the first
 * object that reports handling.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace ObvaTro
{
	public class UIFocusObject : MonoBehaviour
	{
		[SerializeField]
		private UnityEvent onEscapeKey;

		public void AddOnEscape(UnityAction argAction)
		{
			if (onEscapeKey == null)
			{
				onEscapeKey = new UnityEvent();
			}
			onEscapeKey.AddListener(argAction);
		}
		public void RemoveOnEscape(UnityAction argAction)
		{
			if (onEscapeKey == null)
			{
				return;
			}
			onEscapeKey.RemoveListener(argAction);
		}
		/// <summary>
		/// Returns true whenever the event object exists, even if it has no listeners. In that case
		/// the object still consumes Escape for everything behind it.
		/// </summary>
		public bool ProcessEscape()
		{
			if (onEscapeKey == null)
			{
				return false;
			}
			onEscapeKey.Invoke();
			return true;
		}

		#region Unity Event
		void OnEnable()
		{
			OnFocusedObject(this);
		}
		void OnDisable()
		{
			RemoveFocusedObject(this);
		}
		void OnDestroy()
		{
			RemoveFocusedObject(this);
		}
		#endregion

		#region Focused History
		static List<UIFocusObject> s_lstFocusedUI = new List<UIFocusObject>();

		public static void ClearFocusedObjects()
		{
			s_lstFocusedUI.Clear();
		}

		#region Focused Object
		static void OnFocusedObject(UIFocusObject focusObject)
		{
			if (focusObject == null)
			{
				return;
			}

			// Removing before inserting keeps each object in the list at most once, even if
			// OnEnable repeats.
			s_lstFocusedUI.Remove(focusObject);
			s_lstFocusedUI.Insert(0, focusObject);
		}
		static void RemoveFocusedObject(UIFocusObject focusObject)
		{
			s_lstFocusedUI.Remove(focusObject);
		}

		public static UIFocusObject GetFocusedObject()
		{
			if (s_lstFocusedUI.Count > 0)
			{
				return s_lstFocusedUI[0];
			}
			return null;
		}
		#endregion
		#region Escape Object
		public static bool ProcessEscapeObjects()
		{
			// Index 0 is the most recently enabled object. Iteration stops at the first one that
			// handles Escape.
			for (int i = 0; i < s_lstFocusedUI.Count; ++i)
			{
				if (s_lstFocusedUI == null)
				{
					continue;
				}
				if (s_lstFocusedUI[i].ProcessEscape())
				{
					return true;
				}
			}
			return false;
		}
		#endregion
		#endregion
	}
}
