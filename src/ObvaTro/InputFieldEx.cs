/*
 * Extension helper that runs a submit callback when editing of an input field ends in a frame
 * where Return was pressed; by default it first removes earlier end-edit handlers.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace ObvaTro
{
	public static class InputFieldEx
	{
		public static void AddListnerOnEnter(this InputField input, UnityAction<string> submitEvent, bool bRemoveOtherListeners = true)
		{
			if (input == null)
			{
				return;
			}
			if (bRemoveOtherListeners)
			{
				input.onEndEdit.RemoveAllListeners();
			}
			input.onEndEdit.AddListener(
				s =>
				{
					// onEndEdit also fires when the field loses focus, so this key check keeps
					// endings without Return from submitting.
					if (Input.GetKeyDown(KeyCode.Return))
					{
						submitEvent(s);
					}
				}
			);
		}
	}
}
