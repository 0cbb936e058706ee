using System;
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;

namespace FenbeTia
{
    /// <summary>
    /// Member order fixes the int values that BuffCategoryComparer uses as hash codes.
    /// </summary>
#if DUPLICATE_OF_FENBETIACOMMON // the FenbeTiaCommon.cs copy is built
    public enum BuffCategory
    {
        Normal,         // 일반적인 버프 (타입 : 대미지 강화/감소, 방어도 강화/감소 , 받는대미지 강화/감소, 공격 간격 강화/감소, 이동 속도 강화/감소, ...)
        Control,        // 제어 버프 (타입 : 공격 방해, 이동 방해 , ...)
        Dot,            // 지속 대미지/회복 버프 (초당 틱)
    }
#endif

    /// <summary>
    /// Compares categories by value without going through the default enum comparer.
    /// </summary>
    [Serializable]
    public class BuffCategoryComparer : IEqualityComparer<BuffCategory>
    {
        internal static readonly BuffCategoryComparer Instance = new BuffCategoryComparer();

        /// <summary>
        /// Plain value equality, so it stays consistent with GetHashCode below.
        /// </summary>
        public bool Equals(BuffCategory x, BuffCategory y)
        {
            return x == y;
        }

        /// <summary>
        /// The underlying int is the hash, so each category gets a distinct hash: Normal 0, Control
        /// 1, Dot 2.
        /// </summary>
        public int GetHashCode(BuffCategory obj)
        {
            return (int)obj;
        }
    }

#if DUPLICATE_OF_FENBETIACOMMON // the FenbeTiaCommon.cs copy is built
    public enum BuffStackDownType
    {
        TimeElapsed = 0,            // (TimeElapsed) 꺼진시간 만큼 감소
        TimeTick,                   // (TimeTick)    감소 틱 지정했을때 그시간 마다 감소
        MoveDisable,
        AttackDisable,
    }
#endif

    /// <summary>
    /// Bit flags, so several shader types can be combined with |. Each new member needs its own
    /// unused bit.
    /// </summary>
#if DUPLICATE_OF_FENBETIACOMMON // the FenbeTiaCommon.cs copy is built
    [Flags]
    public enum ShaderTypeFlagForBuffSystem
    {
        None = 0,
        Sunglasses = 1 << 0,
        IceshadeModel = 1 << 1,
        ScorchModel = 1 << 2,
        BrightModel = 1 << 3,
        HalfTransparentModel = 1 << 4,
        ForRimSight = 1 << 5,
        ForChain = 1 << 6,
        ForGriffin = 1 << 7,
        ForSentinel = 1 << 8,
        ForLandMine = 1 << 9,
        SummonerAura = 1 << 10,
        ForBomber1 = 1 << 11,
        ForBomber2 = 1 << 12,
        ForFashionStaff = 1 << 13,
    }
#endif

    public class BehaviourDescBuff : BehaviourDescription
    {
        public string Name;
        public bool IsNotRemovable;
        public float DurationSeconds;
        public float DurationLevelAdd;
        public float DurationMax;

        /// <summary>
        /// Normal is the first member and the zero value, so an unset field and the DefaultValue
        /// both mean Normal.
        /// </summary>
        [DefaultValue(BuffCategory.Normal)]
        public BuffCategory Category;
        
        public StatusData[] AmountStatusFactors;
        public int Amount;                                  // 스택 수 (1 이상만 동작함)
        public int MaximumStackCount;                       // 최대 스택 수 (0이하는 의미없음, MaximumStackCount가 Amount보다 작으면 Amount로 재조정됨)

        public BuffStackDownType StackDownType;
        public float StackDownTickSeconds;                  // 스택 감소 틱 (StackDownType == TimeTick 일경우만 사용됩니다).

        public StatusLevelData[] StatusChangeFactors;       // (BuffActionType:스탯의 변화) 레벨 변경 테이블
        public StatusLevelData[] StatusChangeDatas;         // (BuffActionType:스탯의 변화) 레벨 데이터 테이블

        public float ActionTickSeconds;                          // 도트 대미지/도트 회복 간격
        public StatusData[] ActionStatusFactors;                 // (BuffActionType:도트 대미지/도트 회복) 틱당 실행될 이펙트 (대미지가 들어가는 블록속의 StatusFactors는 계산식(Dsl) 관련 스탯만 적용됨)
        public ActionDescription ActionDescription;             // (BuffActionType:도트 대미지/도트 회복) 틱당 실행될 이펙트

        /// <summary>
        /// 아래는 OnReceiveDefaultAttack이 true일 경우만 동작함...
        /// </summary>
        public bool IsOnReceiveDefaultAttack;
        public StatusData[] ActionStatusFactorsOnDefaultAttack;  // (BuffActionType:도트 대미지/도트 회복) 틱당 실행될 이펙트
        public ActionDescription ActionDescriptionOnDefaultAttack; // (BuffActionType:도트 대미지/도트 회복) 틱당 실행될 이펙트

        public float ChangeModelScale; // 모델 스케일 조정하기 용도

        public FloatingTextDescription FloatingTextDesc; // FloatingText 정의

        [DefaultValue(ShaderTypeFlagForBuffSystem.None)]
        public ShaderTypeFlagForBuffSystem ShaderType = ShaderTypeFlagForBuffSystem.None;         // 모델 쉐이더 조정하기 용도
        
        /// <summary>
        /// Duration grows linearly from level 1, and a DurationMax of zero or less means no cap.
        /// Example: 5 + 1 * (3 - 1) = 7 at level 3, and 6 when DurationMax is 6. Level 1 always
        /// returns DurationSeconds before the cap is applied.
        /// </summary>
        public float GetDurationSeconds(int argLevel)
        {
            var duration = DurationSeconds + (DurationLevelAdd * (argLevel - 1));
            if (DurationMax > 0)
            {
                duration = UnityEngine.Mathf.Min(DurationMax, duration);
            }
            return duration;
        }

    }

    /// <summary>
    /// Carries the same data as a buff. ActionBehaviourBuff checks for this subtype and calls
    /// AddDebuff instead of AddBuff.
    /// </summary>
    public class BehaviourDescDebuff : BehaviourDescBuff
    {
    }
}
