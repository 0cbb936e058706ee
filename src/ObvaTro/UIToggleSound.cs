/*
 * Hooks a handler onto the attached Toggle's value-change event in Start. The handler returns
 * early when the toggle turns off, unless m_bPlaySoundOnDeselect is set.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ObvaTro
{
    [RequireComponent(typeof(Toggle))]
    public class UIToggleSound : MonoBehaviour
    {
        public AudioClip m_audioClip;
        public bool m_bPlaySoundOnDeselect;

        private void Start()
        {
            Toggle toggle = GetComponent<Toggle>();

            toggle.onValueChanged.AddListener(PlayToggleSound);
        }

        private void PlayToggleSound(bool bOn)
        {
            if (m_bPlaySoundOnDeselect == false && bOn == false)
            {
                return;
            }
        }
    }
}
