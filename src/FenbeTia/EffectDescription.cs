using System.ComponentModel;
using UnityEngine;

namespace FenbeTia
{
    public class EffectDescription
    {
        /// <summary>
        /// When UseTeamColor is set and the actor is not an ally, ProcessShowEffect rewrites this
        /// path to its "_Enemy" variant.
        /// </summary>
        public string Path;
        
        public ParentType ParentType;
        [DefaultValue(0)]
        public UnitObjectTypeFlag ParentObjectType = UnitObjectTypeFlag.None;
        public string BoneName;

        public BasePositionType BasePositionType;
        public Vector3 Offset;

        public BaseDirectionType BaseDirectionType;
        public Vector3 Rotation;

        /// <summary>
        /// 캐스팅 도중에 회전 시키려면 true로 설정해야 함.
        /// </summary>
        public bool RotateOnUpdate;

        /// <summary>
        /// The DefaultValue attributes and the initializers agree here, so an omitted value and a
        /// fresh instance match.
        /// </summary>
        [DefaultValue(ScaleType.Fixed)]
        public ScaleType ScaleType = ScaleType.Fixed;

        [DefaultValue(1f)]
        public float Scale = 1f;

        /// <summary>
        /// 캐스팅 도중에 크기를 변경시키려면 true로 설정해야 함.
        /// </summary>
        public bool ScaleOnUpdate;

        public float MoveSpeed;
        public float DurationSeconds;
        public float DurationLevelAdd;        
        public float DurationMax;
        /// <summary>
        /// Multiplied by the argument's AttackSpeedMultiplier before waiting in ProcessShowEffect.
        /// </summary>
        public float DelaySeconds;

        public bool UseTeamColor;

        /// <summary>
        /// 끊길 수 있는가? (예. 스킬 사용 중 Cancel) (이게 false이면, Cancel되도 계속 유지됨)
        /// </summary>
        [DefaultValue(true)]
        public bool IsCancelable = true;

        /// <summary>
        /// RepeatCount != 0 이상일 경우. 반복 이펙트를 모두 보여줄지 아니면 딱 한번만 보여줄지.
        /// </summary>
        [DefaultValue(false)]
        public bool ShowEffectEveryRepeatedBehaviour = false;
        
        /// <summary>
        /// Linear in level and capped only when DurationMax &gt; 0. Example: 2 + 0.5 * (3 - 1) = 3
        /// at level 3.
        /// </summary>
        public float GetDurationSeconds(int argLevel)
        {
            var duration = DurationSeconds + (DurationLevelAdd * (argLevel - 1));
            if (DurationMax > 0)
            {
                duration = Mathf.Min(DurationMax, duration);
            }
            return duration;
        }
    }
}
