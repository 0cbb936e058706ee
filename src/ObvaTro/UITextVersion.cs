/*
 * Writes the application version into the attached Text once in Start, placing Application.version
 * where textFormat has {0}.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ObvaTro
{
    [RequireComponent(typeof(Text))]
    public class UITextVersion : MonoBehaviour
    {
        [SerializeField]
        private string textFormat = "Version {0}";

        private void Start()
        {
            Text textUI = GetComponent<Text>();
            if (textUI != null)
            {
                string szText = string.Format(textFormat, Application.version);
                textUI.text = szText;
            }
        }
    }
}
