using UnityEngine;

namespace ObvaTro
{
    /// <summary>
    /// Base of the UI windows (UIPopup). Subclasses extend OnDestroy and call the base.
    /// </summary>
    public class UIWindowComponent : MonoBehaviour
    {
        protected virtual void OnDestroy()
        {
        }
    }
}
