using UnityEngine;

/// <summary>
/// Scales the particle system and optional trail relative to their authored size. The factor is
/// kept so it can be undone before a new scale is applied.
/// </summary>
[RequireComponent(typeof(ParticleSystem))]
public class CompParticleScaler : MonoBehaviour
{
    private ParticleSystem m_particle;
    private TrailRenderer m_trail;

    // 파티클 원본에 비해서 몇배의 효과인지. 값이 1보다 크면 원본보다 더 커진다.
    public float fScale = 1.0f;

    // 리소스가 현재 어느 만큼 영향을 받았는지.
    private float m_fCurScale = 1.0f;

    // 이전에 리소스가 영향을 어느 만큼 받았는지. 되돌려야 하니 기억한다.
    private float m_fPreSacle = 1.0f;

    void Awake()
    {
        m_particle = GetComponent<ParticleSystem>();

        if (m_particle == null)
        {
            m_particle = GetComponentInChildren<ParticleSystem>();
        }

        m_trail = GetComponent<TrailRenderer>();
        if (m_trail == null)
        {
            m_trail = GetComponentInChildren<TrailRenderer>();
        }
    }

    void Start()
    {
        if (fScale != m_fCurScale)
        {
            ApplyScale();
        }
    }

    /// <summary>
    /// m_fPreSacle always holds 1/m_fCurScale. Example: fScale 2 scales by 2 and stores 0.5.
    /// Changing fScale to 4 first scales by 0.5 (back to authored size), then by 4.
    /// </summary>
    public void ApplyScale()
    {
        if (m_particle == null)
        {
            return;
        }

        bool bApply = false;

        if (fScale != m_fCurScale)
        {
            // 파티클 재사용시 1.0에서 원하는 값으로 정확한 퍼센트 표현이 필요하다.
            // 혹시나 해서 1.0으로 세팅하려고 테스트 하였으나( m_fPreSacle )
            // 버그가 발생( 스킬 하나가 아니라 다른 곳에 같은 파티클이 영향 발생)
            if (m_fCurScale != m_fPreSacle)
            {
                // This undoes the previous factor. Equal values mean the current scale is 1 (only
                // ±1 equals its own reciprocal), so there is nothing to undo.
                m_particle.Scale(m_fPreSacle);
                bApply = true;
                if (m_trail != null)
                {
                    m_trail.ScaleTrail(m_fPreSacle);
                }
            }

            m_fCurScale = fScale;
            m_fPreSacle = (1.0f / m_fCurScale);

            m_particle.Scale(m_fCurScale);
            bApply = true;
            if (m_trail != null)
            {
                m_trail.ScaleTrail(m_fCurScale);
            }
        }

        if (bApply)
        {
            // Restart so the running system picks up the rescaled values.
            m_particle.Stop();
            m_particle.Play();
        }
    }
}
