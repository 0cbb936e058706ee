using UnityEngine;

namespace FenbeTia
{
    /// <summary>
    /// Exposes the start size of the particle system on the same object, so an effect can be
    /// scaled to its length and restored afterwards.
    /// </summary>
    public class ScalableParticleSystem : MonoBehaviour
    {
        ParticleSystem m_particleSystem;

        ParticleSystem particle
        {
            get
            {
                if (m_particleSystem == null)
                    m_particleSystem = GetComponent<ParticleSystem>();
                return m_particleSystem;
            }
        }

        public float StartSize
        {
            get { return particle.main.startSizeMultiplier; }
            set
            {
                var main = particle.main;
                main.startSizeMultiplier = value;
            }
        }
    }
}
