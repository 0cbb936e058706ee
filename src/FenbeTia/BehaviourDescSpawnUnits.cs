using System.ComponentModel;
using Newtonsoft.Json;
using UnityEngine;

namespace FenbeTia
{
    /// <summary>
    /// [Unit 소환하기] Behaviour
    /// 필드에 "유닛"을 소환함.
    /// </summary>
    public class BehaviourDescSpawnUnits : BehaviourDescription
    {
        /// <summary>
        /// 소환 될 UnitId
        /// </summary>
        public int UnitId;

        /// <summary>
        /// 소환 갯수
        /// </summary>
        public int UnitCount;

        /// <summary>
        /// 소환된 대상에게 ArgumentTarget를 주입하는가? (종속적일 때)
        /// </summary>
        [DefaultValue(false)]
        public bool UseObjectTableIdOfArgumentTarget;

        /// <summary>
        /// 소환 위치에 대한 기준
        /// </summary>
        public BasePositionType BasePositionType;

        /// <summary>
        /// 소환 오프셋
        /// </summary>
        public Vector3[] Offsets;

        /// <summary>
        /// 소환 각도
        /// </summary>
        public int[] Degrees;

        /// <summary>
        /// 소환되는 유닛의 Delay Time
        /// </summary>
        public float[] DelaySecs;
    }
}
