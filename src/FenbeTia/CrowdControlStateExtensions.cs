/*
 * Maps a crowd control animation kind to the animation name that plays it, or to null when that
 * kind needs no special animation.
 */
using System;

namespace FenbeTia
{
    public static class CrowdControlStateExtensions
    {
        public static string GetAnimationName(this CrowdControlState.Animation type)
        {
            switch (type)
            {
                // Allow and Pause fall through to the null return below; any enum value without
                // its own case throws instead of returning null.
                case CrowdControlState.Animation.Allow:
                case CrowdControlState.Animation.Pause:
                    break;
                case CrowdControlState.Animation.KnockBackAirborne:
                    return "knockdown";
                case CrowdControlState.Animation.Airborne:
                    return "stun";
                case CrowdControlState.Animation.Sleep:
                case CrowdControlState.Animation.Stun:
                    return "stun";
                case CrowdControlState.Animation.Walk:
                    return "walk";
                default:
                    throw new ArgumentOutOfRangeException(type.ToString());
            }
            return null;
        }
    }
}
