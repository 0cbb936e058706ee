using UnityEngine;
using UnityEngine.Events;

namespace ObvaTro
{
    /// <summary>
    /// Every check reads Event.current, so call them only while GUI events are processed, such as
    /// in OnGUI.
    /// </summary>
    public static class UtilEvent
    {
        // what's my mouse rect.
        // In the GUI event, it only runs related rect mouse position.
        public static bool IsMouseOn(Rect rect)
        {
            return rect.Contains(Event.current.mousePosition);
        }

        // When the mouse down event occurs, get current event is what's state. 
        public static bool IsClicked(Rect rect)
        {
            // Any mouse button counts. rect is in GUI coordinates.
            return Event.current.type == EventType.MouseDown
                && IsMouseOn(rect);
        }

        public static bool IsEnterPressed()
        {
            if (Event.current.isKey)
            {
                if (Event.current.keyCode == KeyCode.Return ||
                    Event.current.keyCode == KeyCode.KeypadEnter)
                {
                    return true;
                }
            }

            return false;
        }

        public static bool IsInputUnsignedNumber()
        {
            if (Event.current.isKey)
            {
                char input = Event.current.character;
                // Key events whose character is not a digit, including those with no character,
                // return false. Non-key events return true.
                if ('0' > input || input > '9')
                {
                    return false;
                }
            }

            return true;
        }
    }
}
