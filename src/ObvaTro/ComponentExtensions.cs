/*
 * Toggles a component's GameObject active state, skipping null or destroyed components through
 * Unity's null check.
 */
using UnityEngine;

namespace ObvaTro
{
    public static class ComponentExtensions
    {
        public static void SafeSetActive(this Component source, bool bActive)
        {
            if (source == null)
            {
                return;
            }
            source.gameObject.SetActive(bActive);
        }
    }
}
