/*
 * Maps a behaviour description to the ActionBehaviour that runs it, and tells ActionBehaviour
 * which descriptions show their effects elsewhere. GetActionBehaviour creates a new instance on
 * each call, so the effect list one behaviour keeps for cancelling is not shared with another.
 */
using System;
using UnityEngine;

namespace FenbeTia
{
    /// <summary>
    /// BehaviourDescription 확장 모음.
    /// </summary>
    public static class BehaviourDescriptionExtension
    {
        /// <summary>
        /// IEnumerator로 연출해야 하는 BehaviourDescription인가?
        /// </summary>
        public static bool IsNeedSpecialProcessForEffectDescription(this BehaviourDescription behaviour)
        {
            // Buffs, including debuffs as a subclass, and crowd control return true, which makes
            // ProcessExecute skip ShowEffect for them.
            if (behaviour is BehaviourDescBuff || behaviour is BehaviourDescCrowdControl)
            {
                return true;
            }
            return false;
        }



        /// <summary>
        /// The first matching type check wins, so a subclass has to be tested before its base.
        /// BehaviourDescDebuff derives from BehaviourDescBuff and therefore gets
        /// ActionBehaviourBuff, which itself tells debuffs apart. Any type not listed reaches the
        /// throw at the end.
        /// </summary>
        public static ActionBehaviour GetActionBehaviour(this BehaviourDescription desc)
        {
            if (desc is BehaviourDescAnimation)
            {
                return new ActionBehaviourAnimation();
            }
            if (desc is BehaviourDescSpawnAttackObject)
            {
                return new ActionBehaviourSpawnAttackObject();
            }
            if (desc is BehaviourDescSpawnUnits)
            {
                return new ActionBehaviourSpawnUnits();
            }
            if (desc is BehaviourDescDespawnUnits)
            {
                return new ActionBehaviourDespawnUnits();
            }
            if (desc is BehaviourDescKillUnits)
            {
                return new ActionBehaviourKillUnits();
            }
            if (desc is BehaviourDescDamage)
            {
                return new ActionBehaviourDamage();
            }
            if (desc is BehaviourDescSacrificeHeal)
            {
                return new ActionBehaviourSacrificeHeal();
            }
            if (desc is BehaviourDescBuff)
            {
                return new ActionBehaviourBuff();
            }
            if (desc is BehaviourDescChargeActiveSkill)
            {
                return new ActionBehaviourChargeActiveSkill();
            }
            if (desc is BehaviourDescCrowdControl)
            {
                // 이동 제어
                return new ActionBehaviourCrowdControl();
            }
            if (desc is BehaviourDescMove)
            {
                return new ActionBehaviourMove();
            }
            if (desc is BehaviourDescReturnToBase)
            {
                return new ActionBehaviourReturnToBase();
            }
            if (desc is BehaviourDescLifeTime)
            {
                return new ActionBehaviourLifeTime();
            }
            if (desc is BehaviourDescEffect)
            {
                return new ActionBehaviourEffect();
            }
            if (desc is BehaviourDescSound)
            {
                return new ActionBehaviourSound();
            }
            if (desc is BehaviourDescCamera)
            {
                return new ActionBehaviourCamera();
            }
            if (desc is BehaviourDescChampionSpawnCoolTime)
            {
                return new ActionBehaviourChampionSpawnCoolTime();
            }
            if (desc is BehaviourDescSkillManaChange)
            {
                return new ActionBehaviourSkillManaChange();
            }
            if (desc is BehaviourDescChangeActorDirection)
            {
                return new ActionBehaviourChangeActorDirection();
            }
            if (desc is BehaviourDescTeleport)
            {
                return new ActionBehaviourTeleport();
            }
            if (desc is BehaviourDescChangeChampionExp)
            {
                return new ActionBehaviourChangeChampionExp();
            }
           
            // Recover descriptions are split by RecoverType: Heal gets ActionBehaviourRecoverHeal
            // and RemoveHarmfulAndBenificial gets the removal behaviour. Any other value falls
            // through to the throw.
            var castedDesc2 = desc as BehaviourDescRecover;
            if (castedDesc2 != null)
            {
                var recoverType = castedDesc2.RecoverType;
                if (recoverType == RecoverType.Heal)
                {
                    // 힐 
                    return new ActionBehaviourRecoverHeal();
                }
                // 「버프, 디버프, CC기 제거」      Point의 경우는 Start 시점에. AttackObject는 AttackDesc.BehaviourDescsOnCollision 에 넣기.
                if (recoverType == RecoverType.RemoveHarmfulAndBenificial)
                {
                    // 정화 
                    return new ActionBehaviourRecoverRemoveHarmfulAndBenificial();
                }
            }

            // The message names the runtime type. A null desc fails every check above and then
            // throws NullReferenceException from GetType instead.
            throw new Exception(string.Format("BehaviourType {0} Not Exists", desc.GetType()));
        }
    }
}
