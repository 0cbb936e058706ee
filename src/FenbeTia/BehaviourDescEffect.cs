using Newtonsoft.Json;
using UnityEngine;

namespace FenbeTia
{
    /// <summary>
    /// [포인트] 이펙트 출력하기
    /// </summary>
    public class BehaviourDescEffect : BehaviourDescription
    {
        // AttackObject 갯수만큼 Effect 생성할지 안할지.
        // true -> 현재 공격의 Range 갯수 만큼 이펙트 보여줌
        public bool IsSyncWithRangeCount;
        // 스킬이펙트 갯수
        public int RangeCountOfSkillEffect;
        // 스킬이펙트 공격범위 갯수별 Offset
        public Vector3[] OffsetsOfSkillEffect;
    }
}
