/*
 * Tracks which window among siblings holds focus, using a static most-recent-first list, and
 * raises per-window and global focused/unfocused events. Enabling a window focuses it only if no
 * later active sibling covers it, and it is then moved to the end of the sibling order. Disabling
 * removes it and passes focus to the next window in the list. The list changes only through
 * OnFocusedWindow and OnClosedWindow, which enable/disable and OpenWindow/CloseWindow drive.
 */
using System.Collections.Generic;
using UnityEngine;
using static ObvaTro.EventEx;

namespace ObvaTro
{
	public class UIFocusWindow : CachedMonoBehaviour
	{
		public static Type<UIFocusWindow> onWindowFocused;
		public static Type<UIFocusWindow> onWindowUnfocused;

		public Type onFocused;
		public Type onUnfocused;
		/// <summary>
		/// Whether CloseAllWindow closes this window.
		/// </summary>
		public bool m_bCloseAll = true;

		/// <summary>
		/// Example: if this window is at index 1 of 3 and child 2 is inactive, no later sibling is
		/// active, so it counts as focused and moves to the end. If it is already the last child,
		/// trns stays null and no move is made.
		/// </summary>
		private bool MakeLastSiblingIfFocused()
		{
			bool bFocused = true;
			Transform trnsParent = this.transform.parent;

			if (trnsParent != null)
			{
				Transform trns = null;
				for (int i = this.transform.GetSiblingIndex() + 1; i < trnsParent.childCount; ++i)
				{
					trns = trnsParent.GetChild(i);
					if (trns != null && trns.gameObject.activeSelf)
					{
						bFocused = false;
						break;
					}
				}

				if (bFocused && trns != null)
				{
					this.transform.SetAsLastSibling();
				}
			}

			return bFocused;
		}

		#region Unity Event
		/// <summary>
		/// A window enabled behind an active later sibling is not added to the focus list.
		/// </summary>
		void OnEnable()
		{
			if (MakeLastSiblingIfFocused())
			{
				OnFocusedWindow(this);
			}
		}
		void OnDisable()
		{
			OnClosedWindow(this);
		}
		#endregion

		public bool isFocused
		{
			get
			{
				return (GetFocusedWindow() == this);
			}
		}

		#region Focused Event
		private void OnFocused()
		{
			this.onFocused.Call();
			UIFocusWindow.onWindowFocused.Call(this);
		}
		private void OnUnfocused()
		{
			this.onUnfocused.Call();
			UIFocusWindow.onWindowUnfocused.Call(this);
		}
		#endregion

		public void OpenWindow()
		{
			// Moving to the end first means the OnEnable check that SetActive triggers finds no
			// later active sibling.
			this.transform.SetAsLastSibling();

			// An already active window gets no OnEnable callback, so it is focused directly.
			if (gameObject.activeSelf)
			{
				OnFocusedWindow(this);
			}
			else
			{
				gameObject.SetActive(true);
			}
		}
		public void CloseWindow()
		{
			gameObject.SetActive(false);
		}

		#region Focused History
		static List<UIFocusWindow> s_lstFocusedUI = new List<UIFocusWindow>();

		public static void ClearFocusedUI()
		{
			s_lstFocusedUI.Clear();
		}

		public static UIFocusWindow GetFocusedWindow()
		{
			if (s_lstFocusedUI.Count > 0)
			{
				return s_lstFocusedUI[0];
			}
			return null;
		}

		public static void CloseAllWindow()
		{
			if (s_lstFocusedUI.Count > 0)
			{
				// Works on a copy because CloseWindow disables the window, and OnDisable then
				// removes it from s_lstFocusedUI during the loop.
				List<UIFocusWindow> lstFocusedUI = new List<UIFocusWindow>();
				lstFocusedUI.AddRange(s_lstFocusedUI);

				for (int i = 0; i < lstFocusedUI.Count; ++i)
				{
					if (lstFocusedUI[i].m_bCloseAll)
					{
						lstFocusedUI[i].CloseWindow();
					}
				}
			}
		}

		static void OnFocusedWindow(UIFocusWindow focusedWindow)
		{
			if (focusedWindow == null)
			{
				return;
			}

			UIFocusWindow lastWindow = GetFocusedWindow();
			// Re-focusing the current window returns early, so no duplicate unfocus/focus events
			// are raised.
			if (lastWindow == focusedWindow)
			{
				return;
			}

			s_lstFocusedUI.Remove(focusedWindow);
			s_lstFocusedUI.Insert(0, focusedWindow);

			// The previous window is unfocused before the new one is focused, so listeners see the
			// events in that order.
			if (lastWindow != null)
			{
				lastWindow.OnUnfocused();
			}
			focusedWindow.OnFocused();
		}
		static void OnClosedWindow(UIFocusWindow closedWindow)
		{
			if (closedWindow == null)
			{
				return;
			}

			UIFocusWindow lastWindow = GetFocusedWindow();
			s_lstFocusedUI.Remove(closedWindow);

			// Closing a window that was not focused changes only the list and raises no events.
			if (lastWindow != closedWindow)
			{
				return;
			}
			closedWindow.OnUnfocused();

			UIFocusWindow newWindow = GetFocusedWindow();
			if (newWindow != null)
			{
				newWindow.OnFocused();
			}
		}
		#endregion
	}
}
