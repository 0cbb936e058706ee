/*
 * A castle unit that stands still, cannot be moved, and uses a box collider. Its maximum HP
 * follows castle stat options and the user's castle level. Awake caches a child EnvironmentObject,
 * InitCollider sizes the box from the model height and radius, and OnSpawn sets up the two HP stat
 * options and subscribes to castle level changes. OnDespawn removes that subscription. HP changes
 * and death are sent out through static events, every hit shakes the camera, and crowd control the
 * building check marks as immune is dropped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ObvaTro;

namespace FenbeTia
{
    public class NUnitCastle : NUnitPlayer
    {
        /// <summary>
        /// Static, so listeners subscribe once and hear from any castle instance. It is raised from
        /// OnHpChanged after the base handling, with the HP difference as the float.
        /// </summary>
        public static ObvaTro.EventEx.Type<NUnitCastle, float> onCastleHpChanged;
        public static ObvaTro.EventEx.Type<NUnitCastle> onCastleDestroyed;

        private EnvironmentObject _environmentObject;

        public override bool isBox
        {
            get { return true; }
        }

        public void SetPosition(Vector3 argPosition)
        {
            Tf.position = argPosition;
        }
        protected override void Awake()
        {
            base.Awake();

            // GetComponentInChildren also checks this object itself and returns the first match or
            // null.
            _environmentObject = GetComponentInChildren<EnvironmentObject>();
        }

        protected override void InitCollider(float argHeight, float argRadius, float argModelOffsetPosY)
        {
            BoxCollider objBoxCollider = GetComponent<BoxCollider>();
            // Without a BoxCollider the method returns before m_collider, ColliderRadius or
            // ColliderCenter are set, so they keep whatever values they had.
            if (objBoxCollider == null)
            {
                DebugEmpty.LogErrorFormat("NUnitCastle({0}).InitCollider() is failed - not exist BoxCollider.", gameObject.name);
                return;
            }

            // Only the Y offset is derived. For example, height 10, radius 2 and offset 0 give a
            // center of (0, (10 - 2 + 0) * 0.5, 0) = (0, 4, 0).
            objBoxCollider.center = Vector3.up * (argHeight - argRadius + argModelOffsetPosY) * 0.5f;
            // Width is fixed at 20 and the radius is used directly as depth, so height 10 and
            // radius 2 give a 20 x 10 x 2 box.
            objBoxCollider.size = new Vector3(20f, argHeight, argRadius);

            m_collider = objBoxCollider;
            m_collider.isTrigger = true;
            m_collider.isTrigger = false;
            // The collider is left disabled when this method ends.
            m_collider.enabled = false;

            ColliderRadius = argRadius;
            ColliderCenter = objBoxCollider.center;
        }

        public override void OnSpawn(Vector3 position, Vector3 forward, SkillExecutionInfo info, int degree)
        {
            base.OnSpawn(position, forward, info, degree);

            // Both the rate and the flat max-HP options are set up, so OnStatOption can apply each
            // to MaxHp.
            InitStatOption(STAT_OPTION.CASTLE_MAX_HP);
            InitStatOption(STAT_OPTION.CASTLE_MAX_HP_ADD);

            // With isFireOnInitValue false, subscribing is not meant to call OnCastleLevel with
            // the current level right away.
            NUserManager.castleLevel.AddObserver(OnCastleLevel, isFireOnInitValue: false);
        }

        public override void OnDespawn(bool despawnedBySkill, float gainedManaPercent = 0)
        {
            base.OnDespawn(despawnedBySkill, gainedManaPercent);

            // Each spawn adds this observer, so removing it here keeps repeated spawn and despawn
            // cycles from stacking subscriptions.
            NUserManager.castleLevel.DelObserver(OnCastleLevel);
        }

        protected override void OnHpChanged(float argMaxHp, float argDiff)
        {
            base.OnHpChanged(argMaxHp, argDiff);

            onCastleHpChanged.Call(this, argDiff);
        }

        public override void OnDead(NUnitObject attackUnitObj, int attackSpellCardId, bool isDropExp, bool isDeathMotionSkip = false)
        {
            base.OnDead(attackUnitObj, attackSpellCardId, isDropExp, isDeathMotionSkip);

            onCastleDestroyed.Call(this);
        }

        public override void SetStateAndAnimation(BasicStateType stateType)
        {
            SetState(stateType);
            SetAnimation(stateType);
        }

        protected override void OnFixedUpdate()
        {
            base.OnFixedUpdate();

            CrowdControlSystem.OnFixedUpdate();
            BuffSystem.OnFixedUpdate();

            if (!CanAttack)
                return;
            if (CrowdControlSystem.State.IsDefaultAttackable == false)
                return;
        }

        /// <summary>
        /// Both movement requests are refused, so the castle never changes position through them.
        /// </summary>
        public override bool MoveTo(Vector3 destination)
        {
            return false;
        }

        public override bool MoveTowards(Vector3 direction, float speed)
        {
            return false;
        }

        public override void AddCrowdControl(BehaviourDescCrowdControl desc, SkillSystem.Argument arg)
        {
            CrowdControlDescription description = desc.Desc;
            // Crowd-control types that the building immunity check flags are discarded before the
            // base class ever sees them.
            if (CrowdControlSystem.IsImmuneToBuildingUnit(description.Type))
                return;

            base.AddCrowdControl(desc, arg);
        }

        protected override IEnumerator ProcessDead(bool needWait)
        {
            yield return base.ProcessDead(needWait);
        }

        protected override string GetAnimationName(BasicStateType type)
        {
            switch (type)
            {
                case BasicStateType.Idle: return "wait";
                case BasicStateType.Dead: return "death";
            }

            return null;
        }

        protected override IEnumerator ProcessShowHitEffect()
        {
            // The shake starts before the base hit-effect coroutine, so it happens on every hit
            // that runs this routine.
            CameraInGame.ShakeCamera();

            yield return base.ProcessShowHitEffect();
        }

        protected override void OnDrawGizmos()
        {
            if (IsDeadOrDespawned || Collider == null)
                return;

            // The ray and sphere are drawn in world space before Gizmos.matrix is changed below.
            Gizmos.color = IsAlly ? Color.blue : Color.red;
            var direction = Tf.TransformDirection(Vector3.forward);
            Gizmos.DrawRay(Tf.position, direction * GetStatusValue(StatusType.AttackRange));
            Gizmos.DrawSphere(PredictedPosition, Radius);

            Gizmos.color = Color.grey;
            // With the local-to-world matrix, the wire cube can use the collider's local center
            // and size and still rotate and scale with the castle.
            Gizmos.matrix = Tf.localToWorldMatrix;
            var boxCol = Collider as BoxCollider;
            if (boxCol != null)
            {
                Gizmos.DrawWireCube(boxCol.center, boxCol.size);
            }
        }

        protected override void OnStatOption(STAT_OPTION argOption, float argValue)
        {
            base.OnStatOption(argOption, argValue);

            // CASTLE_MAX_HP scales MaxHp as a rate. CASTLE_MAX_HP_ADD adds a flat amount and then
            // refills HP through ResetHp.
            if (argOption == STAT_OPTION.CASTLE_MAX_HP)
            {
                ApplyStatOptionToStatus(argOption, argValue, StatusType.MaxHp, argIsRate: true);
            }
            else if (argOption == STAT_OPTION.CASTLE_MAX_HP_ADD)
            {
                ApplyStatOptionToStatus(argOption, argValue, StatusType.MaxHp, argIsRate: false);
                ResetHp();
            }
        }

        private void OnCastleLevel(ObvaTro.ObservableType.ObEncInt argLevel)
        {
            // The new level is set first so that ResetHp works from the HP for that level.
            SetUnitLevel(argLevel);

            ResetHp();
        }
    }
}
