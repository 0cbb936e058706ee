/*
 * Runs a team unit that does not animate, act or die in the usual way. Resetting sets HP to 1 and
 * the state to Idle, default and passive actions always report failure, actions cannot be
 * cancelled, and despawning only raises onDespawned. Status factor calculations are handed to
 * Summoner.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FenbeTia
{
    public class NUnitTeam : NUnitObject
    {
        #region Properties

        /// <summary>
        /// 소환한 유닛입니다.
        /// 유닛과 독립적인 객체이며, 모든 로직과 UI에서는 소환한 유닛의 옵션을 참조해야 합니다.
        /// </summary>
        public NUnitObject Summoner { get; set; }

        #endregion

        #region Public Methods

        public override void SetStateAndAnimation(BasicStateType stateType)
        {
            // 아무것도 하지 않습니다.
        }

        #endregion

        #region Protected Methods

        protected override string GetAnimationName(BasicStateType type)
        {
            return null;
        }

        /// <summary>
        /// Shield is always 0 for this unit.
        /// </summary>
        public override float ShieldHp
        {
            get { return 0; }
        }

        /// <summary>
        /// Replaces the base reset entirely; only HP and state are set.
        /// </summary>
        protected override void ResetState()
        {
            // NUnitTeam은 어떠한 스킬에도 사용되지 않습니다.
            Hp    = 1;
            State = BasicStateType.Idle;
        }

        /// <summary>
        /// Marks spawning as complete at once, with no spawn sequence.
        /// </summary>
        protected override void OnSpawnCompleted()
        {
            IsSpawnCompleted = true;
        }

        /// <summary>
        /// Stores the rate directly in IncreaseSpellAbility.
        /// </summary>
        public void SetSpellAbilityBooster(float increaseRate)
        {
            IncreaseSpellAbility = increaseRate;
        }

        
        protected override void OnSkillActionStarted()
        {
            // 아무것도 하지 않습니다.
        }
        /// <summary>
        /// Returning false tells callers that no action was started.
        /// </summary>
        protected override bool TryExecuteDefaultAction()
        {
            return false;
        }

        protected override bool TryExecutePassiveAction(TriggerEventType triggerEventType)
        {
            return false;
        }

        #endregion

        #region NObject

        /// <summary>
        /// Skips the base despawn steps and only notifies onDespawned listeners.
        /// </summary>
        public override void OnDespawn(bool despawnedBySkill, float gainedManaPercent = 0)
        {
            onDespawned.Call(this, despawnedBySkill);
        }

        /// <summary>
        /// Death produces no effect or wait.
        /// </summary>
        protected override System.Collections.IEnumerator ProcessDead(bool needWait)
        {
            yield break;
        }



        #endregion

        /// <summary>
        /// Null factors return the base value without touching Summoner; otherwise Summoner must be
        /// set, and its own calculation decides the result.
        /// </summary>
        public override float CalculateStatusDataWithStatusFactors(float baseValue, StatusData[] statusFactors)
        {
            if (statusFactors == null)
            {
                return baseValue;
            }
            
            return Summoner.CalculateStatusDataWithStatusFactors(baseValue, statusFactors);
        }
        

        /// <summary>
        /// Left empty so an action in progress is never cancelled.
        /// </summary>
        public override void CancelCurrentAction()
        {
            // Team은 스킬 사용중 취소되면 안됨
        }

    }
}
