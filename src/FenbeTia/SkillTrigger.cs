using System.Collections.Generic;

namespace FenbeTia
{

    /// <summary>
    /// TriggerEventType에 대한 EqualityComparer
    /// enum은 기본적으로 EqualityComparer가 Box to Unbox를 수행하는 문제를 회피하기 위함
    /// </summary>
    [System.Serializable]
    public class TriggerEventTypeComparer : IEqualityComparer<TriggerEventType>
    {
        /// <summary>
        /// Shared instance; the comparer holds no state.
        /// </summary>
        internal static readonly TriggerEventTypeComparer Instance = new TriggerEventTypeComparer();

        #region IEqualityComparer<TriggerEventType> 멤버

        public bool Equals(TriggerEventType x, TriggerEventType y)
        {
            return x == y;
        }

        /// <summary>
        /// The hash is the value cast to byte, so equal values hash alike without boxing.
        /// </summary>
        public int GetHashCode(TriggerEventType obj)
        {
            return (byte) obj;
        }

        #endregion
    }

    /// <summary>
    /// TriggerEventType에 대한 Extension Methods
    /// </summary>
    public static class TriggerEventTypeExtentions
    {
        private static byte[] _numericValues;

        /// <summary>
        /// Filled on first read. If the cast yields null the field stays null, and every read
        /// repeats the lookup.
        /// </summary>
        public static byte[] NumericValues
        {
            get
            {
                if (_numericValues == null)
                {
                    _numericValues = System.Enum.GetValues(typeof(TriggerEventType)) as byte[];
                }

                return _numericValues;
            }
        }
    }

    /// <summary>
    /// skill effect를 발동하기 위한 조건을 기입하는 객체
    /// </summary>
    public class SkillTrigger
    {
        /// <summary>
        /// 애니메이션에서의 인덱스
        /// </summary>
        public int ModelIndex;

        /// <summary>
        /// 최소 HP
        /// </summary>
        public float MinHp;

        /// <summary>
        /// 최대 HP
        /// </summary>
        public float MaxHp;

        /// <summary>
        /// 최소 지속시간
        /// </summary>
        public int MinTime;

        /// <summary>
        /// 최대 지속시간
        /// </summary>
        public int MaxTime;

        /// <summary>
        /// 트리거이벤트 타입
        /// </summary>
        public TriggerEventType TriggerEventType;

        /// <summary>
        /// 타겟 설명
        /// </summary>
        public TargetDescription TargetDescription;

        public SkillTrigger()
        {
            // Defaults that remain when the file omits these fields: the per-update event and an
            // empty target description.
            TriggerEventType = TriggerEventType.Update;
            TargetDescription = new TargetDescription();
        }

        /// <summary>
        /// Fails at once on a different event type or a null TargetDescription. Otherwise the
        /// result is HasAnyTarget_op for the actor, with temporaryTargets passed through. The HP
        /// and time bounds are not read here.
        /// </summary>
        public bool Check(Argument arg, List<NUnitObject> temporaryTargets)
        {
            if (arg.TriggerEventType != TriggerEventType)
            {
                return false;
            }

            if (TargetDescription == null)
            {
                return false;
            }

            return TargetDescription.HasAnyTarget_op(arg.Actor, temporaryTargets);
        }

        /// <summary>
        /// Input for Check: the event being raised and the acting unit.
        /// </summary>
        public class Argument
        {
            public TriggerEventType TriggerEventType;

            public NUnitObject Actor;
        }
    }
}
