/*
 * Keeps one crowd control entry per type for a single target, merges their table-defined effects
 * into one combined State, and reports changes through three callbacks. Add creates or refreshes
 * the entry for a type, and Remove and its bulk variants drop entries; both paths call UpdateState
 * so State matches the active entries in TypeToDataMap. TypeToDataMap answers lookups by type,
 * while TypeToDataList holds the entries that the per-tick OnFixedUpdate loop walks. An entry can
 * end itself through the OnDataRemoved callback, which routes back into Remove.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using static FenbeTia.SkillSystem;

namespace FenbeTia
{
    /// <summary>
    /// キャラクター単位でCCを管理する
    /// ・種類ごとに、複数のCCは最大発生時間の物だけ適用される
    /// ・効果(CrowdControlState)は全データからまとめられたもの
    /// </summary>
    public class CrowdControlSystem
    {
        /// <summary>
        /// Raised only when a type gets a new entry; the third argument is the animation kind from
        /// before State was recomputed, so the receiver can compare it with the new one.
        /// </summary>
        protected Action<CrowdControlDescription, Argument, CrowdControlState.Animation> OnCrowdControlAdded;
        /// <summary>
        /// Raised when Add refreshes an entry that is already active; State is not recomputed in
        /// that case.
        /// </summary>
        protected Action<CrowdControlDescription> OnCrowdControlUpdated;
        protected Action<CrowdControlDescription> OnCrowdControlRemoved;
        protected NUnitObject Target;
        /// <summary>
        /// Keys are compared with CrowdControlTypeComparer rather than the default equality
        /// comparer.
        /// </summary>
        protected IDictionary<CrowdControlType, CrowdControlData> TypeToDataMap = new Dictionary<CrowdControlType, CrowdControlData>(CrowdControlTypeComparer.Instance);
        /// <summary>
        /// Holds the same entry objects as the map, in insertion order, so OnFixedUpdate can walk
        /// them by index.
        /// </summary>
        protected List<CrowdControlData> TypeToDataList = new List<CrowdControlData>();

        public CrowdControlSystem(NUnitObject target,
            Action<CrowdControlDescription, Argument, CrowdControlState.Animation> onCrowdControlAdded,
            Action<CrowdControlDescription> onCrowdControlUpdated,
            Action<CrowdControlDescription> onCrowdControlRemoved
        )
        {
            Target = target;
            State = new CrowdControlState();
            OnCrowdControlAdded = onCrowdControlAdded;
            OnCrowdControlUpdated = onCrowdControlUpdated;
            OnCrowdControlRemoved = onCrowdControlRemoved;
        }

        //それぞれのCCの状態を足し合わせたもの
        public CrowdControlState State { get; private set; }

        //判定はReqMinSkillLvやReqSkillCategoryなどは考慮しない
        public bool IsSkillCancelable
        {
            // True whenever at least one active entry blocks skill casting in the combined State.
            get { return !State.IsSkillCastable; }
        }

        public bool IsTargetable
        {
            get
            {
                return State.TargetableType != CrowdControlState.Targeting.Disallow;
            }
        }

        public CrowdControlData GetData(CrowdControlType type)
        {
            CrowdControlData data;
            if (TypeToDataMap.TryGetValue(type, out data))
            {
                // An entry that is stored but no longer active is treated the same as a missing
                // one.
                return (data.Active) ? data : null;
            }
            return null;
        }

        public bool Exists(CrowdControlType type)
        {
            CrowdControlData data = GetData(type);
            return data != null && data.Active;
        }

        /// <summary>
        /// True for the four knock-back types and for Stun.
        /// </summary>
        public static bool IsImmuneToBuildingUnit(CrowdControlType type)
        {
            return IsKnockBackCategory(type)
                   || type == CrowdControlType.Stun;
        }

        public static bool IsKnockBackCategory(CrowdControlType type)
        {
            if (type == CrowdControlType.KnockBackAirborne
                || type == CrowdControlType.ReverseKnockBackAirborne
                || type == CrowdControlType.Airborne
                || type == CrowdControlType.GrabAirborne)
            {
                return true;
            }
            return false;
        }

        public bool IsExistKnockBackCategory()
        {
            if (Exists(CrowdControlType.KnockBackAirborne)
                || Exists(CrowdControlType.ReverseKnockBackAirborne)
                || Exists(CrowdControlType.Airborne)
                || Exists(CrowdControlType.GrabAirborne))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Ignored while the target is dead or despawned. A new entry is created when the type has
        /// none or only an inactive one; otherwise the existing entry is refreshed in place.
        /// </summary>
        public void Add(BehaviourDescCrowdControl desc, Argument arg)
        {
            if (Target.IsDeadOrDespawned)
            {
                return;
            }

            CrowdControlDescription ccDesc = desc.Desc;
            // Captured before UpdateState runs, so the added callback receives the animation kind
            // from before this type took effect.
            CrowdControlState.Animation oldAnimationType = State.AnimationType;

            CrowdControlData data;
            bool exist = TypeToDataMap.TryGetValue(ccDesc.Type, out data) && data.Active;
            if (!exist)
            {
                // OnRemoved lets the entry take itself out later through OnDataRemoved and Remove.
                data = new CrowdControlData
                {
                    Target = Target,
                    OnRemoved = OnDataRemoved
                };
            }
            data.Update(desc, arg.Actor);

            // The entry must be in the map before UpdateState, because the recomputation reads
            // only the map.
            TypeToDataMap[ccDesc.Type] = data;

            if (exist)
            {
                OnCrowdControlUpdated(ccDesc);
            }
            else
            {
                TypeToDataList.Add(data);
                // Recomputes only the State fields that this type's table entry touches; a refresh
                // of an existing type skips this because that type is already counted.
                UpdateState(ccDesc.Type);
                OnCrowdControlAdded(ccDesc, arg, oldAnimationType);
            }
        }

        public void Remove(CrowdControlType type)
        {
            CrowdControlData data;
            if (!RemoveInternal(type, out data))
            {
                return;
            }

            UpdateState(type);
            OnCrowdControlRemoved(data.CrowdControlDescription);
        }

        /// <summary>
        /// Returns false when the type has no entry, active or not, so Remove then skips the
        /// recomputation and the removed callback.
        /// </summary>
        protected bool RemoveInternal(CrowdControlType type, out CrowdControlData outData)
        {
            if (!TypeToDataMap.TryGetValue(type, out outData))
            {
                return false;
            }

            outData.HideEffect();
            TypeToDataList.Remove(outData);
            return TypeToDataMap.Remove(type);
        }

        /// <summary>
        /// Passed as OnRemoved to every new entry, so an entry that ends itself runs the full
        /// Remove path.
        /// </summary>
        protected void OnDataRemoved(CrowdControlType type)
        {
            Remove(type);
        }

        /// <summary>
        /// Among active types that block skill casting, returns the one with the largest
        /// RemainTime, or None if there is none. The Any check guarantees FirstOrDefault finds an
        /// element.
        /// </summary>
        public CrowdControlType GetLongestWaitCcToCastSkill()
        {
            if (TypeToDataMap.Any(e => e.Value.Active && !CrowdControlState.Table[e.Key].IsSkillCastable))
            {
                return TypeToDataMap
                    .Where(e => e.Value.Active && !CrowdControlState.Table[e.Key].IsSkillCastable)
                    .OrderByDescending(e => e.Value.RemainTime)
                    .FirstOrDefault()
                    .Key;
            }
            return CrowdControlType.None;
        }

        /// <summary>
        /// Reads the entry straight from the map, so a type with no entry makes the dictionary
        /// indexer throw KeyNotFoundException; an inactive entry still returns its value.
        /// </summary>
        public float RemainTimeOfCrowdControl(CrowdControlType type)
        {
            return TypeToDataMap[type].RemainTime;
        }

        public float RemainProgressOfCrowdControl(CrowdControlType type)
        {
            return TypeToDataMap[type].RemainProgress;
        }

        /// <summary>
        /// Each flag is rebuilt from every active entry, but only if the changed type's table row
        /// could affect it. Restrictive flags, those the row sets false, become false if any active
        /// type sets them false. Granting flags, those the row sets true, become true if any active
        /// type sets them true. For example, adding a type whose row has IsSkillCastable false
        /// makes State.IsSkillCastable false. Removing that type makes it true again unless another
        /// active type also blocks casting.
        /// </summary>
        private void UpdateState(CrowdControlType type)
        {
            CrowdControlState state = CrowdControlState.Table[type];

            if (!state.IsGainableExp)
            {
                bool canGainableExp = TypeToDataMap.Any(e => e.Value.Active && !CrowdControlState.Table[e.Key].IsGainableExp);
                State.IsGainableExp = !canGainableExp;
            }

            if (!state.IsForceMovable)
            {
                bool canMovable = TypeToDataMap.Any(e => e.Value.Active && !CrowdControlState.Table[e.Key].IsForceMovable);
                State.IsForceMovable = !canMovable;
            }
            if (!state.IsSelfMovable)
            {
                bool canSelfMovable = TypeToDataMap.Any(e => e.Value.Active && !CrowdControlState.Table[e.Key].IsSelfMovable);
                State.IsSelfMovable = !canSelfMovable;
            }

            if (!state.IsDefaultAttackable)
            {
                bool canDefaultAttackable = TypeToDataMap.Any(e => e.Value.Active && !CrowdControlState.Table[e.Key].IsDefaultAttackable);
                State.IsDefaultAttackable = !canDefaultAttackable;
            }

            if (!state.IsSkillCastable)
            {
                bool canSkillCastable = TypeToDataMap.Any(e => e.Value.Active && !CrowdControlState.Table[e.Key].IsSkillCastable);
                State.IsSkillCastable = !canSkillCastable;
            }

            if (state.IsForceCritical)
            {
                bool forceCritical =
                    TypeToDataMap.Any(e => e.Value.Active && CrowdControlState.Table[e.Key].IsForceCritical);
                State.IsForceCritical = forceCritical;
            }

            if (state.IsImmortal)
            {
                bool immortal = TypeToDataMap.Any(e => e.Value.Active && CrowdControlState.Table[e.Key].IsImmortal);
                State.IsImmortal = immortal;
            }

            if (state.IsInvincible)
            {
                bool invincible = TypeToDataMap.Any(e => e.Value.Active && CrowdControlState.Table[e.Key].IsInvincible);
                State.IsInvincible = invincible;
            }

            if (state.IsUnStoppable)
            {
                bool unStoppable = TypeToDataMap.Any(e => e.Value.Active && CrowdControlState.Table[e.Key].IsUnStoppable);
                State.IsUnStoppable = unStoppable;
            }

            if (state.IsConfused)
            {
                bool isConfused = TypeToDataMap.Any(e => e.Value.Active && CrowdControlState.Table[e.Key].IsConfused);
                State.IsConfused = isConfused;
            }

            if (state.IsSiege)
            {
                bool siege = TypeToDataMap.Any(e => e.Value.Active && CrowdControlState.Table[e.Key].IsSiege);
                State.IsSiege = siege;
            }

            //各フィールドの設定
            if (state.TargetableType != CrowdControlState.Targeting.Allow)
            {
                State.TargetableType = TypeToDataMap.Any(e => e.Value.Active)
                    ? TypeToDataMap.Where(e => e.Value.Active).Max(e => CrowdControlState.Table[e.Key].TargetableType)
                    : CrowdControlState.Targeting.Allow;
            }

            if (state.TargetingType != CrowdControlState.Targeting.Allow)
            {
                State.TargetingType = TypeToDataMap.Any(e => e.Value.Active)
                    ? TypeToDataMap.Where(e => e.Value.Active).Max(e => CrowdControlState.Table[e.Key].TargetingType)
                    : CrowdControlState.Targeting.Allow;
            }

            // Picks the highest Animation value among the active types in the same way, so the
            // resulting kind is what GetAnimationName later maps to a name.
            if (state.AnimationType != CrowdControlState.Animation.Allow)
            {
                State.AnimationType = TypeToDataMap.Any(e => e.Value.Active)
                    ? TypeToDataMap.Where(e => e.Value.Active).Max(e => CrowdControlState.Table[e.Key].AnimationType)
                    : CrowdControlState.Animation.Allow;
            }
        }

        public void OnFixedUpdate()
        {
            //登録したもののみ更新、ToListしてメモリ使わない
            int length = TypeToDataList.Count;
            // The loop walks backwards, so if an entry's update removes it from the list through
            // OnRemoved, the entries still to be visited keep their indices.
            for (int i = length - 1; i >= 0; --i)
            {
                TypeToDataList[i].OnFixedUpdate();
            }
        }

        public void OnDead()
        {
            RemoveAll();
        }

        public void RemoveAll()
        {
            // The keys are copied first because Remove deletes from the dictionary, and changing a
            // Dictionary while enumerating it throws.
            foreach (CrowdControlType type in TypeToDataMap.Keys.ToList())
            {
                Remove(type);
            }
        }

        public void RemoveAdvantages()
        {
            foreach (CrowdControlType type in TypeToDataMap.Keys.ToList())
            {
                // The RemoveCategory in each type's table row decides whether that type is cleared
                // here; types in other categories stay.
                if (CrowdControlState.Table[type].RemoveCategoryType == CrowdControlState.RemoveCategory.Advantage)
                {
                    Remove(type);
                }
            }
        }

        public void RemoveDisadvantages()
        {
            foreach (CrowdControlType type in TypeToDataMap.Keys.ToList())
            {
                // Same pass as RemoveAdvantages, but only types whose table row is in the
                // Disadvantage category are removed.
                if (CrowdControlState.Table[type].RemoveCategoryType == CrowdControlState.RemoveCategory.Disadvantage)
                {
                    Remove(type);
                }
            }
        }
    }
}
