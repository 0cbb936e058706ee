/*
 * Extension helpers for Unity UI buttons: one paints every visual state of a button in a single
 * color, the other attaches a click handler and by default first removes the handlers already
 * attached.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace ObvaTro
{
	public static class ButtonEx
	{
		public static void SetColor(this Button button, Color c)
		{
			// ColorBlock is a struct, so this is a copy: it is edited here and assigned back at
			// the end, because setting fields on button.colors directly would not reach the
			// button.
			ColorBlock tempColors = button.colors;
			tempColors.normalColor = c;
			tempColors.pressedColor = c;
			tempColors.highlightedColor = c;
			tempColors.disabledColor = c;
			button.colors = tempColors;
		}

		public static void AddListnerOnClick(this Button button, UnityAction onClick, bool bRemoveOtherListeners = true)
		{
			if (button == null)
			{
				return;
			}
			if (bRemoveOtherListeners)
			{
				button.onClick.RemoveAllListeners();
			}
			button.onClick.AddListener(onClick);
		}
	}
}
