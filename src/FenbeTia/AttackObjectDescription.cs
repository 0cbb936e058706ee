/*
 * Data for a spawned attack object: its start point and facing, its movement, its box or sphere
 * collision shape, its lifetime and collision limits, and the effects and sounds played on spawn
 * and despawn. BehaviourDescSpawnAttackObject reads BasePositionType and BaseDirectionType from it
 * to compute the start position and direction.
 */
using System.ComponentModel;
using UnityEngine;

namespace FenbeTia
{
    /// <summary>
    /// 공격하는 물체의 정의
    /// </summary>
    public class AttackObjectDescription
    {
        public AttackObjectType AttackObjectType;

        public BasePositionType BasePositionType;
        public Vector3 Offset;
        public Vector3 RepeatedSpawnOffset;

        public BaseDirectionType BaseDirectionType;
        public Vector3 Rotation;

        public BaseMoveType BaseMoveType;
        public float WaypointHeightMax;

        public Vector3 BoxSize;
        public float SphereRadius;
        public float SphereAngle;

        public float MoveSpeed;

        /// <summary>
        /// The attribute records 0.1 for serializers that read it. With no field initializer, an
        /// instance created in code starts at 0.
        /// </summary>
        [DefaultValue(0.1f)]
        public float DurationSeconds;

        public int DestroyAfterNTimesCollision;
        public float CollisionDelayTime;
        public CollisionTargetType CollisionTargetType;
        public bool DespawnOnActionStop;

        [DefaultValue(1f)]
        public float ChainPowerRate;

        [DefaultValue("")]
        public string EffectPathOnSpawn;
        public bool EffectPathOnSpawnUseTeamColor;

        [DefaultValue("")]
        public string EffectPathOnDespawn;
        public bool EffectPathOnDespawnUseTeamColor;

        public string SoundNameOnSpawn;
        public string SoundNameOnDespawn;
    }
}
