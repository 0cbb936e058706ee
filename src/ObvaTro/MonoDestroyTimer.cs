/*
 * Deactivates or destroys its game object, chosen by m_bDisable, m_fTime seconds of scaled time
 * after each enable.
 */
using UnityEngine;

namespace ObvaTro
{
    public class MonoDestroyTimer : MonoBehaviour
    {
        [SerializeField] private bool m_bDisable;
        [SerializeField] private float m_fTime = 1.0f;

        private float m_fDestroyTime;

        private void OnEnable()
        {
            m_fDestroyTime = Time.time + m_fTime;
        }

        private void Update()
        {
            if (m_fDestroyTime < Time.time)
            {
                // Moving the deadline to float.MaxValue makes it fire once per enable; with the
                // default 1 s and an enable at Time.time 10, it acts on the first frame after 11.
                m_fDestroyTime = float.MaxValue;
                if (m_bDisable)
                    gameObject.SetActive(false);
                else
                    Destroy(gameObject);
            }
        }
    }
}
