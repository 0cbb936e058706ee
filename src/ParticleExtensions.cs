/*
 * Extension methods that forward particle and trail scaling to ParticleScaler, plus an options
 * class whose four flags all start true.
 */
using UnityEngine;

public static class ParticleExtensions
{
    /// <summary>
    /// includeChildren defaults to true and is handed to ParticleScaler unchanged.
    /// </summary>
    public static void Scale(this ParticleSystem particles, float scale, bool includeChildren = true)
    {
        ParticleScaler.Scale(particles, scale, includeChildren);
    }

    public static void ScaleByTransform(this ParticleSystem particles, float scale, bool includeChildren = true)
    {
        ParticleScaler.ScaleByTransform(particles, scale, includeChildren);
    }

    public static void ScaleTrail(this TrailRenderer trail, float scale)
    {
        ParticleScaler.ScaleTrail(trail, scale);
    }
}

public class ParticleScalerOptions
{
    public bool shape = true;
    public bool velocity = true;
    public bool clampVelocity = true;
    public bool force = true;
}
