/*
 * A pooled particle effect that plays on enable and returns to its pool once its ParticleSystem
 * has finished. Stopping and clearing on restore leaves no old particles for the next use.
 */
using UnityEngine;

namespace ObvaTro
{
    public class PoolMonoParticle : PoolMonoBehaviour<PoolMonoParticle>
    {
        public ParticleSystem m_particleSystem;

        protected override void RestoreDefault(PoolMonoParticle prefab)
        {
            base.RestoreDefault(prefab);

            if (m_particleSystem != null)
            {
                m_particleSystem.Stop();
                m_particleSystem.Clear();
            }
        }

        void CheckAlive()
        {
            if (m_particleSystem == null)
                return;

            // IsAlive becomes false once the system has no live particles left; checking isInPool
            // keeps instances that were never created by a pool from calling BackToPool.
            if (isInPool && !m_particleSystem.IsAlive())
            {
                BackToPool();
            }
        }

        void Awake()
        {
            if (m_particleSystem == null)
                m_particleSystem = GetComponentInChildren<ParticleSystem>();
        }

        void OnEnable()
        {
            if (m_particleSystem != null)
            {
                m_particleSystem.Play();
            }
        }

        void Update()
        {
            CheckAlive();
        }
    }

}
