/*
 * Disables the Animator in Start and turns it back on after a random delay between m_delayMin and
 * m_delayMax, counted in real or scaled time according to m_unscaledTime.
 */
using System.Collections;
using UnityEngine;

namespace ObvaTro
{
    [RequireComponent (typeof(Animator))]
    public class RandomAniPlayer : MonoBehaviour
    {
        [SerializeField] float	m_delayMin = default;
        [SerializeField] float	m_delayMax = default;
        [SerializeField] bool	m_unscaledTime = default;

        Animator m_animator;

        void ActivateAnimation()
        {
            if (m_animator != null)
            {
                m_animator.enabled = true;
            }
        }

        IEnumerator CoDelayPlay(float argDelay)
        {
            if (m_unscaledTime)
                yield return new WaitForSecondsRealtime(argDelay);
            else
                yield return new WaitForSeconds(argDelay);
            ActivateAnimation();
        }

        void Start()
        {
            m_animator = GetComponent<Animator>();
            if (m_animator != null)
            {
                m_animator.enabled = false;
            }
            // Random.Range on floats can return either bound; with 0.5 and 2, the animation starts
            // 0.5 to 2 seconds after Start.
            StartCoroutine(CoDelayPlay(Random.Range (m_delayMin, m_delayMax)));
        }
    }
}
