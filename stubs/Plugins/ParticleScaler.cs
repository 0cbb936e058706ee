// Stand-in for the asset-store Particle Scaler script: scales a particle system's start sizes, speeds
// and gravity (and those of its children), or its transform, and a trail's widths.
using UnityEngine;

public static class ParticleScaler
{
	public static void Scale(ParticleSystem particles, float scale, bool includeChildren = true)
	{
		foreach (var ps in Systems(particles, includeChildren))
		{
			var main = ps.main;
			main.startSizeMultiplier *= scale;
			main.startSpeedMultiplier *= scale;
			main.gravityModifierMultiplier *= scale;
		}
	}

	public static void ScaleByTransform(ParticleSystem particles, float scale, bool includeChildren = true)
	{
		foreach (var ps in Systems(particles, includeChildren))
		{
			var main = ps.main;
			main.scalingMode = ParticleSystemScalingMode.Hierarchy;
		}
		particles.transform.localScale *= scale;
	}

	public static void ScaleTrail(TrailRenderer trail, float scale)
	{
		trail.startWidth *= scale;
		trail.endWidth *= scale;
	}

	private static ParticleSystem[] Systems(ParticleSystem particles, bool includeChildren)
	{
		return includeChildren ? particles.GetComponentsInChildren<ParticleSystem>() : new[] { particles };
	}
}
