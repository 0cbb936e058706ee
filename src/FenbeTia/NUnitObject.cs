/*
 * Drives one battle unit on a Unity GameObject. It holds the unit's table data, scaled size and
 * collider, model variants and animation, and owns per-unit Skill, Status, Buff, CrowdControl,
 * Shader and Move systems whose callbacks come back into its handlers. Setup runs InitUnitOnce,
 * then Init, which calls Initialize, then OnSpawn for each appearance; OnDespawn or OnDead takes
 * the unit out of play. Skill use and hit point changes are not applied on the spot: the Try
 * methods start cooldowns and send requests through NPlayMessageReceiver, and
 * ExecuteSkillAction_op, OnSyncUpdateHp and OnSyncUpdatePosition apply what comes back. Collisions
 * with attack objects become coroutine-driven hit and damage processing, and crowd-control changes
 * adjust targeting, movement speed, shaders and animation, while static events broadcast spawns,
 * deaths, hp, status and skill changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using ObvaTro;
using UnityEngine.UI;

namespace FenbeTia
{
    /// <summary>
    /// Abstract base: subclasses must supply SetStateAndAnimation and GetAnimationName, and can
    /// override virtual hooks such as OnFixedUpdate, OnUpdate, ProcessDead, InitCollider and
    /// ApplyNewDamageBonus to change per-type behaviour.
    /// </summary>
    public abstract class NUnitObject : ObvaTro.CachedMonoBehaviour
    {
        /// <summary>
        /// Replaces the shared generator used by CheckCriticalHit. It must run before the first
        /// critical roll, because _criticalRandom starts out null and NextDouble would then throw.
        /// The same seed reproduces the same sequence of rolls.
        /// </summary>
        public static void SetRandomSeed(int randomSeed)
        {
            _criticalRandom = new System.Random(randomSeed);
        }

        /// <summary>
        /// Static, so every unit's critical checks draw from one shared sequence; the order in
        /// which units roll decides which value each one receives.
        /// </summary>
        private static System.Random _criticalRandom;

        #region Fields

        // uni
        public Vector3 TeamForward;

        // AI field
        protected bool AiActive;
        protected float ShakeCastPositionFactor;


        // common
        public string LogTag;
        /// <summary>
        /// Cached in Awake and again in InitModelSystem; Tf, Position, the rotation helpers and the
        /// gizmo all read it, so they cannot be used before one of those has run.
        /// </summary>
        private Transform m_Transform;
        /// <summary>
        /// Set back to 0 by ResetState on every spawn.
        /// </summary>
        protected int UpdateUnitInfoTickCount = 0;

        public class Argument
        {
            public bool IsAlly;
            public int Layer;
            public int TableId;
            public float Radius;
            public float Height;
            public float ModelOffsetY; // 모델링 오프셋.
            public float Weight;
            public IList<GameObject> ModelObjects;
            public byte Level;
            public UnitRaceType UnitRaceType;
        }

        /// <summary>
        /// Dead and Despawned are the two end states: IsDeadOrDespawned checks both, and SetState
        /// refuses to leave either unless forced. Action marks a running skill action and is the
        /// only state IsPushableState rejects.
        /// </summary>
        public enum BasicStateType
        {
            Idle = 0,
            Move = 1,
            Action = 2,
            Dead = 3,
            Despawned = 4,
        }

        protected const float UpdateUnitInfoIntervalSeconds = 0.2f;

        // game system
        private bool _isSpawnActionBusy;
        /// <summary>
        /// Together with _isSpawnActionBusy, these flags are set when a skill request is sent
        /// (TryExecuteSpawnAction, SendExecuteActiveAction, TryExecutePassiveAction) and cleared in
        /// ExecuteSkillAction_op when the matching execution arrives, so each kind can have only
        /// one request outstanding.
        /// </summary>
        private bool _isActiveActionBusy;
        private bool _isPassiveActionBusy;
        /// <summary>
        /// True from the start of an active skill execution until OnSkillActionFinished reports the
        /// Active action; UnsetPolymorphed waits on it before restoring the original model.
        /// </summary>
        private bool _usingActiveSkill;

        /// <summary>
        /// Bitwise OR of the table's AttackableTypes, rebuilt in InitUnitOnce; PickTarget passes it
        /// to the unit search so only those object types become candidates.
        /// </summary>
        private UnitObjectTypeFlag _attackableTypeFlag;
        /// <summary>
        /// Spawn-time yaw offset in degrees: OnSpawnCompleted turns TeamForward by it when non-zero
        /// and otherwise faces TeamForward directly.
        /// </summary>
        private int _initDegree;

        /// <summary>
        /// Both flags are OR-combinations of table arrays built in InitUnitOnce; a unit can carry
        /// several function and counter types at once.
        /// </summary>
        private UnitFunctionTypeFlag _unitFunctionTypeFlag;
        private UnitCounterTypeFlag _unitCounterTypeFlag;

        // system
        protected List<ModelInfo> ModelInfos;
        /// <summary>
        /// _nextAnimation is a one-slot request filled by SetAnimation and SetAnimationIfCcState
        /// and drained by OnUpdate once per frame, so only the last request made in a frame is
        /// played; _currentAnimation holds what PlayAnimation last started.
        /// </summary>
        private AnimationInfo _currentAnimation;
        private AnimationInfo _nextAnimation;

        /// <summary>
        /// Facing that UpdateFoward turns toward; the LookAt helpers set it to the facing they just
        /// applied, so no further turn is left to do.
        /// </summary>
        protected Vector3 EndFoward = Vector3.zero;

        /// <summary>
        /// Loaded for the unit's table id in InitUnitOnce; every skill description property returns
        /// null while it is unset.
        /// </summary>
        private UnitSkillDescription _unitSkillDesc;

        // states
        protected bool IsStartActiveSkillCoolTime;

        // slow down
        private IEnumerator _slowDownCoroutine;

        #region CrowdControl

        // CrowdControl
        private int _sleepCcTickCount;
        /// <summary>
        /// Speed last applied to the move animation by SetAnimationMoveType; the move animation is
        /// re-requested only when MoveSpeed drifts away from it.
        /// </summary>
        private float _prevMoveSpeed;

        /// <summary>
        /// Each movement control stores its own speed factor when added, so OnCrowdControlRemoved
        /// can switch back to whichever one is still active. _currentCcMoveSpeedFactor is the one
        /// in force; MoveSpeed scales by one plus it, so 0 leaves speed unchanged and -0.5 halves
        /// it.
        /// </summary>
        private float _fearMoveSpeedFactor;
        private float _chargeMoveSpeedFactor;
        private float _retreatMoveSpeedFactor;
        private float _confusedMoveSpeedFactor;
        private float _currentCcMoveSpeedFactor;

        #endregion CrowdControl

        // etc
        private const float ModelScaleChangeDuration = 0.5f;
        /// <summary>
        /// Set by ProcessDead when a Dead-triggered passive was sent; ProcessDead then waits frame
        /// by frame until OnSkillActionFinished clears it for a skill whose trigger is Dead.
        /// </summary>
        private bool _waitingDeadActionFinished;
        protected bool AlreadyShowActiveSkillWarmUpEffect;

        #region Msg

        public static ObvaTro.EventEx.Type<NUnitObject> onSpawned = new ObvaTro.EventEx.Type<NUnitObject>(); // 스폰된 경우 
        public static ObvaTro.EventEx.Type<NUnitObject, bool> onDespawned = new ObvaTro.EventEx.Type<NUnitObject, bool>(); // 스폰 캔슬등에 의해서 디스폰된 경우
        /// <summary>
        /// Arguments are the dead unit, the attacking unit, the attacker's spell card id and
        /// whether experience drops, in the order OnDead passes them.
        /// </summary>
        public static ObvaTro.EventEx.Type<NUnitObject, NUnitObject, int, bool> onDead = new ObvaTro.EventEx.Type<NUnitObject, NUnitObject, int, bool>();

        /// <summary>
        /// Raised by ApplyUnitLevel, including the call inside Initialize, even when StatusSystem
        /// has not been built yet.
        /// </summary>
        public static ObvaTro.EventEx.Type<NUnitObject> onLevelChanged = new ObvaTro.EventEx.Type<NUnitObject>();
        
        /// <summary>
        /// Raised by OnStatusChanged after the unit's own ApplyStatusChanged has reacted, so
        /// listeners see already-updated timers and hp.
        /// </summary>
        public static ObvaTro.EventEx.Type<NUnitObject, StatusType, float> onStatusChanged = new ObvaTro.EventEx.Type<NUnitObject, StatusType, float>();
        /// <summary>
        /// Carries max hp and the change that caused the event; 0 is passed for refreshes such as
        /// reset, despawn, shield and max-hp changes.
        /// </summary>
        public static ObvaTro.EventEx.Type<NUnitObject, float, float> onHpChanged = new ObvaTro.EventEx.Type<NUnitObject, float, float>();

        /// <summary>
        /// Raised by TryExecuteActiveAction instead of sending a request when an area-cast active
        /// skill is triggered without a position.
        /// </summary>
        public static ObvaTro.EventEx.Type<NUnitObject, SkillDescription> onSkillCastPosition =
            new ObvaTro.EventEx.Type<NUnitObject, SkillDescription>();
        public static ObvaTro.EventEx.Type<NUnitObject, SkillDescription> onSkillExecuted = new ObvaTro.EventEx.Type<NUnitObject, SkillDescription>();
        public static ObvaTro.EventEx.Type<NUnitObject, SkillActionType> onSkillCanceled = new ObvaTro.EventEx.Type<NUnitObject, SkillActionType>();

        public static ObvaTro.EventEx.Type<NUnitObject, BehaviourDescCrowdControl> onAddCrowdControl =  new ObvaTro.EventEx.Type<NUnitObject, BehaviourDescCrowdControl>();

        /// <summary>
        /// Per-instance counterparts of the static events; onMyHpChanged passes max hp, current hp
        /// and shield hp.
        /// </summary>
        public ObvaTro.EventEx.Type onMyDead = new ObvaTro.EventEx.Type();
        public ObvaTro.EventEx.Type<float, float, float> onMyHpChanged = new ObvaTro.EventEx.Type<float, float, float>();

        #endregion Msg

        #region Data

        /// <summary>
        /// Maps a collider's instance id to its NAttackObject, including a null result for
        /// colliders without one, so GetComponent runs once per collider; OnDespawn clears it.
        /// </summary>
        protected readonly Dictionary<int, NAttackObject> _colliderAttackObjectMap = new Dictionary<int, NAttackObject>();
        /// <summary>
        /// _targetableUnitList and _targets are reused buffers refilled by the _op lookups, so
        /// their contents stay valid only until the next lookup.
        /// </summary>
        private List<NUnitObject> _targetableUnitList = new List<NUnitObject>();
        private List<NUnitObject> _targets = new List<NUnitObject>();
        /// <summary>
        /// Per trigger type, whether any passive skill uses it; filled by
        /// CacheExistPassiveSkillDescMap and consulted first in TryExecutePassiveAction.
        /// </summary>
        private readonly Dictionary<TriggerEventType, bool> _existPassiveSkillDescMapByTriggerEvent =
            new Dictionary<TriggerEventType, bool>(TriggerEventTypeComparer.Instance);

        /// <summary>
        /// Running model scale: scale buffs add to it and their removal subtracts, so overlapping
        /// buffs stack additively, e.g. 1 + 0.2 + 0.3 = 1.5.
        /// </summary>
        private float _modelScale = 1f;

        /// <summary>
        /// SetUnitData sets both to the table id; SetPloymorphed puts m_iOriginalUnitID back after
        /// re-initializing with the polymorph unit, so it keeps the unit's own id while m_iUnitID
        /// follows the current form.
        /// </summary>
        private int m_iUnitID;
        private int m_iOriginalUnitID;
        private Unit m_unitData;

        private Vector3 m_posSpawn = Vector3.zero; // 출진 위치. 유닛 사망시 리스트에서 사라지지 않고 잔존해 있어야함.

        private int m_iLayer;

        protected UnitObjectType m_eObjectType;
        private UnitRaceType m_eRaceType;

        /// <summary>
        /// Unscaled table values; ApplyScale derives the scaled radius and height from them and
        /// m_fScale.
        /// </summary>
        private float m_fBaseRadius;
        private float m_fBaseHeight;
        private float m_fModelOffsetY;
        private float m_fWeight;

        private float m_fScale;
        private float m_fScaledRadius;
        private float m_fScaledHeight;

        /// <summary>
        /// Component holding model variants and team textures; when missing, ModelInfos stays unset
        /// and ApplyTexture does nothing.
        /// </summary>
        private UnitObjectBakeInfo m_bakeInfo = null;

        protected Collider m_collider = null;

        /// <summary>
        /// Materials from every model variant's skinned meshes; ShaderSystem, ApplyTexture and the
        /// slice death effect all work on this list.
        /// </summary>
        protected List<Material> MaterialList = new List<Material>();
        protected List<SkinnedMeshRenderer> SkinnedMeshRendererList = new List<SkinnedMeshRenderer>();


        #region Team

        public int TeamId { get; set; }
        /// <summary>
        /// Whether the side is PlayerLeft decides which side FindNewTarget treats as enemy, the
        /// direction of a retreat, and IsAlly in Init.
        /// </summary>
        public TeamSide TeamSide { get; set; }

        #endregion Team
        #endregion Data

        #endregion Field

        /// <summary>
        /// Only Action blocks pushing; Idle, Move, Dead and Despawned all count as pushable.
        /// </summary>
        public static bool IsPushableState(BasicStateType stateType)
        {
            if (stateType == BasicStateType.Action)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Implemented by subclasses; OnSkillActionFinished calls it with Idle to leave the Action
        /// state.
        /// </summary>
        public abstract void SetStateAndAnimation(BasicStateType stateType);

        #region Property

        /// <summary>
        /// Returns the transform cached in Awake or InitModelSystem; null before either has run.
        /// </summary>
        public Transform Tf
        {
            get
            {
                return m_Transform;
            }
        }

        public Collider Collider
        {
            get
            {
                return m_collider;
            }
        }

        /// <summary>
        /// True while a spawn request is outstanding or SkillSystem reports a spawn action running;
        /// TryExecutePassiveAction refuses to fire during either.
        /// </summary>
        public bool IsInSpawnAction
        {
            get
            {
                return _isSpawnActionBusy || SkillSystem.InSpawnAction;
            }
        }

        public int Id { get; set; }

        /// <summary>
        /// Current form's table id, which changes while polymorphed; OriginalUnitId keeps the
        /// unit's own id.
        /// </summary>
        public int TableId
        {
            get
            {
                return m_iUnitID;
            }
        }

        public UnitObjectType UnitObjectType
        {
            get
            {
                return m_eObjectType;
            }
        }

        public UnitRaceType UnitRaceType
        {
            get
            {
                return m_eRaceType;
            }
        }

        public int OriginalUnitId
        {
            get
            {
                return m_iOriginalUnitID;
            }
        }

        public bool IsAlly { get; protected set; }

        /// <summary>
        /// Each function-type check passes the combined flag to its extension method, so several of
        /// these can be true for the same unit.
        /// </summary>
        public bool IsSiegeFunctionType
        {
            get
            {
                return UnitFunctionTypeExtension.IsSiegeType(_unitFunctionTypeFlag);
            }
        }

        public bool IsSnowballFunctionType
        {
            get
            {
                return UnitFunctionTypeExtension.IsSnowballType(_unitFunctionTypeFlag);
            }
        }

        public bool IsDefenceFunctionType
        {
            get
            {
                return UnitFunctionTypeExtension.IsDefenceType(_unitFunctionTypeFlag);
            }
        }

        public bool IsOpeningFunctionType
        {
            get
            {
                return UnitFunctionTypeExtension.IsOpeningType(_unitFunctionTypeFlag);
            }
        }

        public bool IsSupportFunctionType
        {
            get
            {
                return UnitFunctionTypeExtension.IsSupportType(_unitFunctionTypeFlag);
            }
        }

        public bool IsBelongToCounterType(UnitCounterTypeFlag counterType)
        {
            return UnitCounterTypeExtension.IsBelongTo(counterType, _unitCounterTypeFlag);
        }

        /// <summary>
        /// Set by Initialize and SetUnitLevel; level-based status factors and crowd-control
        /// durations read it.
        /// </summary>
        public int UnitLevel { get; protected set; }

        public int Exp { get; protected set; }

        public int Grade { get; protected set; }

        /// <summary>
        /// Scaled radius from ApplyScale; range checks add the target's Radius to the reach, so
        /// larger targets are reached from farther away.
        /// </summary>
        public float Radius
        {
            get
            {
                return m_fScaledRadius;
            }
        }

        /// <summary>
        /// Scaled base height plus ModelOffsetY, e.g. base 2, scale 1.5 and offset 0.3 give 3.3.
        /// </summary>
        public float Height
        {
            get
            {
                return m_fScaledHeight;
            }
        }

        public float ModelOffsetY
        {
            get
            {
                return m_fModelOffsetY;
            }
        }

        public float Weight
        {
            get
            {
                return m_fWeight;
            }
        }

        public bool IsIgnoreWayColliderUnit { get; private set; }

        public BasicStateType State { get; set; }

        /// <summary>
        /// Points at the current target whenever one is set, even a dead or hidden one; otherwise
        /// it is the transform's forward.
        /// </summary>
        public Vector3 Forward
        {
            get
            {
                return CurrentTarget != null
                    ? (CurrentTarget.Position - Position).normalized
                    : Tf.forward;
            }
        }

        /// <summary>
        /// The setter writes straight to the transform, so MoveTo, sync updates and the sinking
        /// death effect move the unit without going through MoveSystem.
        /// </summary>
        public Vector3 Position
        {
            get
            {
                return Tf.position;
            }
            private set
            {
                Tf.position = value;
            }
        }

        /// <summary>
        /// Falls back to the current position when no MoveSystem exists.
        /// </summary>
        public Vector3 PredictedPosition
        {
            get
            {
                if (MoveSystem == null)
                {
                    return Position;
                }

                // 액션 상태에서는 예상 상태와 거의 유사하며 이동 명령 시 액션 상태로 전환되므로 이동명령을 보낸 상태의 pos 값으로 사용함.
                if (MoveSystem.StateType == MoveStateType.ReviseAction)
                {
                    return MoveSystem.Destination;
                }

                return MoveSystem.PredictedPosition;
            }
        }

        /// <summary>
        /// Position after argTime as predicted by MoveSystem; the current position when there is
        /// none.
        /// </summary>
        public Vector3 GetPredicatedPosition(float argTime)
        {
            if (MoveSystem == null)
            {
                return Position;
            }

            return MoveSystem.GetPredicatedPosition(argTime);
        }

        public bool IsRightPositionPlayer { get; set; }

        #region Model

        /// <summary>
        /// Index into ModelInfos chosen by ModelChange: 0 is the normal model and SetPloymorphed
        /// uses 1.
        /// </summary>
        protected int SelectedModelIndex { get; set; }

        // 실제 사용되는 참조 값
        public Transform CenterTf
        {
            // Read from the selected model entry, so after ModelChange the center and top follow
            // the new model.
            get
            {
                return ModelInfos[SelectedModelIndex].CenterTf;
            }
            protected set
            {
                ModelInfos[SelectedModelIndex].CenterTf = value;
            }
        }

        public Transform TopTf
        {
            get
            {
                return ModelInfos[SelectedModelIndex].TopTf;
            }
            protected set
            {
                ModelInfos[SelectedModelIndex].TopTf = value;
            }
        }

        /// <summary>
        /// Animation component of the selected model; PlayAnimation and StopAnimation check it for
        /// null, so models without one are silently skipped.
        /// </summary>
        protected Animation Animation
        {
            get
            {
                return ModelInfos[SelectedModelIndex].Animation;
            }
        }

        /// <summary>
        /// Null when no model list is loaded or the selected entry is missing.
        /// </summary>
        public GameObject GetModelObject()
        {
            if (ModelInfos == null || ModelInfos[SelectedModelIndex] == null)
            {
                return null;
            }

            return ModelInfos[SelectedModelIndex].ModelObject;
        }

        #endregion Model

        public bool CanAttack { get; protected set; }

        public bool IsSpawnCompleted { get; protected set; }

        public float IncreaseSpellAbility { get; protected set; }

        #region UnitSkill

        /// <summary>
        /// All skill description properties return null until InitUnitOnce loads _unitSkillDesc;
        /// callers such as InitDefaultCoolTime and TryExecuteDefaultAction treat null as having no
        /// such skill.
        /// </summary>
        public Dictionary<int, SkillDescription> DefaultSkillDescMap
        {
            get
            {
                return _unitSkillDesc != null ? _unitSkillDesc.DefaultDescMap : null;
            }
        }

        public SkillDescription SpawnSkillDesc
        {
            get
            {
                return _unitSkillDesc != null ? _unitSkillDesc.SpawnDesc : null;
            }
        }

        public Dictionary<int, SkillDescription> PassiveSkillDescMap
        {
            get
            {
                return _unitSkillDesc != null ? _unitSkillDesc.PassiveDescMap : null;
            }
        }

        public SkillDescription ActiveSkillDesc
        {
            get
            {
                return _unitSkillDesc != null ? _unitSkillDesc.ActiveDesc : null;
            }
        }

        /// <summary>
        /// 0 when the unit has no active skill; ActiveSkillChargeDurationTime scales this value.
        /// </summary>
        public virtual float ActiveSkillCooltime
        {
            get
            {
                return ActiveSkillDesc != null ? ActiveSkillDesc.CoolTime : 0;
            }
        }

        #endregion UnitSkill

        #region Target Property

        /// <summary>
        /// A target counts only while it is set, alive, targetable and not hidden; every range
        /// property checks this first and returns false otherwise.
        /// </summary>
        public bool HasAttackableCurrentTarget
        {
            get
            {
                if (CurrentTarget == null || CurrentTarget.IsDeadOrDespawned
                    || CurrentTarget.IsTargetable == false || CurrentTarget.IsHidden)
                {
                    return false;
                }

                return true;
            }
        }

        // position 기반으로 체크함. pos base
        public bool IsTargetInAttackRange
        {
            get
            {
                if (HasAttackableCurrentTarget == false)
                    return false;

                // 타겟의 피격 가능 Collider 범위가 CurrentTarget.Position 중심이라는 전제가 깔려있음
                float attackRange = GetStatusValue(StatusType.AttackRange) + CurrentTarget.Radius;
                // With AttackRange 2 and target Radius 0.5 the reach is 2.5, so the squared
                // distance is compared with 6.25 and no square root is needed.
                float attackRangeSqr = attackRange * attackRange;
                float distSqr = UnityUtility.GetDistanceSqr(this, CurrentTarget);
                return distSqr <= attackRangeSqr;
            }
        }

        // position 기반으로 체크함. Predict Pos base
        public bool IsPredictedTargetInAttackRange
        {
            get
            {
                if (HasAttackableCurrentTarget == false)
                {
                    return false;
                }

                // 타겟의 피격 가능 Collider 범위가 CurrentTarget.Position 중심이라는 전제가 깔려있음
                float attackRange = GetStatusValue(StatusType.AttackRange) + CurrentTarget.Radius;
                float attackRangeSqr = attackRange * attackRange;
                // Same test as IsTargetInAttackRange, but the distance comes from both units'
                // predicted positions.
                float distSqr = UnityUtility.GetPredictedDistanceSqr(this, CurrentTarget);
                return distSqr <= attackRangeSqr;
            }
        }

        // position 기반으로 체크함. pos base
        public bool IsTargetInSightRange
        {
            get
            {
                if (HasAttackableCurrentTarget == false)
                {
                    return false;
                }

                // Reach is SightRange plus the target's radius, measured between current
                // positions.
                return UnityUtility.IsInRange(Position, CurrentTarget.Position,
                    GetStatusValue(StatusType.SightRange) + CurrentTarget.Radius);
            }
        }

        // position 기반으로 체크함. Predict Pos base
        public bool IsPredictedTargetInSightRange
        {
            get
            {
                if (HasAttackableCurrentTarget == false)
                {
                    return false;
                }

                // Uses both predicted positions, like the predicted attack-range check.
                return UnityUtility.IsInRange(
                    PredictedPosition,
                    CurrentTarget.PredictedPosition,
                    GetStatusValue(StatusType.SightRange) + CurrentTarget.Radius);
            }
        }

        #endregion Target Property

        /// <summary>
        /// Units in either end state are excluded from targeting, damage, hp changes and most
        /// animation.
        /// </summary>
        public bool IsDeadOrDespawned
        {
            get
            {
                return State == BasicStateType.Dead || IsDespawned;
            }
        }

        public bool IsDespawned
        {
            get
            {
                return State == BasicStateType.Despawned;
            }
        }

        /// <summary>
        /// Set by UpdateCurrentTarget and cleared by OnDespawn; it can still point at a dead unit
        /// until the next retarget, which HasAttackableCurrentTarget filters out.
        /// </summary>
        public NUnitObject CurrentTarget { get; protected set; }

        /// <summary>
        /// The last unit this one struck with a default attack, written from the victim's side in
        /// ProcessCollisionInternal.
        /// </summary>
        public NUnitObject CurrentDefaultHitTarget { get; set; }

        public float Hp { get; protected set; }

        public virtual float ShieldHp
        {
            get
            {
                // Shield amount is kept by BuffSystem; OnSyncUpdateHp lets it absorb damage before
                // Hp changes.
                return BuffSystem.ShieldHp;
            }
        }

        /// <summary>
        /// Cooldown is the description's CoolTime times AttackSpeedMultiplier: CoolTime 1.2 with
        /// AttackSpeed 1.25 gives 1.2 × 0.75 = 0.9 seconds.
        /// </summary>
        public float GetDefaultAttackCooltime(SkillDescription argDefaultDesc)
        {
            // OPT
            if (argDefaultDesc == null)
            {
                // Without a description a 1 second cooldown is used.
                return 1f;
            }

            return argDefaultDesc.CoolTime * AttackSpeedMultiplier;
        }

        // ui update 용도로 사용하였음. (표시 오류가 발생하는 문제 해결 20190102)
        public bool IsDefaultAttackCoolTime
        {
            get
            {
                return SkillSystem.IsDefaultAttackCoolTime;
            }
        }

        // 준비 시간의 상대적인 값.
        public float ActiveSkillChargeDurationTime
        {
            get
            {
                // While the active skill's ticker runs, its own duration is returned; otherwise
                // the cooldown is scaled as cooltime × (2 − speed), floored at 0.1. With cooltime
                // 10, speed 1 gives 10, speed 1.2 gives 8, speed 2.5 gives −5 and becomes 0.1.
                // Speed of 0 or less, or no active skill, returns 0.
                float speed = ActiveSkillChargeSpeed;

                if (ActiveSkillDesc != null && IsActiveSkillAvailableGrade && speed > 0)
                {
                    ActiveGameTicker ticker = SkillSystem.GetActionTicker(ActiveSkillDesc.Name);
                    if (ticker != null && ticker.Active)
                    {
                        return ticker.DurationTime;
                    }
                    else
                    {
                        float skillCooltime = ActiveSkillCooltime;
                        return Mathf.Max(0.1f, skillCooltime - (skillCooltime * (speed - 1f)));
                    }
                }

                return 0f;
            }
        }

        public float ActiveSkillChargeProgress
        {
            get
            {
                // 0 when there is no active skill or its ticker does not exist yet.
                if (ActiveSkillDesc != null && IsActiveSkillAvailableGrade)
                {
                    ActiveGameTicker afterGlow = SkillSystem.GetActionTicker(ActiveSkillDesc.Name);
                    if (afterGlow != null)
                    {
                        return afterGlow.Progress;
                    }
                }

                return 0f;
            }
        }

        public float ActiveSkillChargeSpeed
        {
            get
            {
                return GetStatusValue(StatusType.SkillChargeSpeed);
            }
        }

        /// <summary>
        /// Subtracts the AttackSpeed status from 2, so 1 gives 1, 1.25 gives 0.75 and 0.5 gives
        /// 1.5. It multiplies the default attack cooldown and is passed into default attack
        /// executions.
        /// </summary>
        protected float AttackSpeedMultiplier
        {
            get
            {
                // 공격 속도는 공속의 역수.
                //   ex) 100 -> X1, 50 -> x2, 200 -> x0.5
                float value = (2f - GetStatusValue(StatusType.AttackSpeed));

                return value;
            }
        }

        /// <summary>
        /// Ratio of current to base move speed, clamped to 0.1–5: current 3 over base 2 gives 1.5,
        /// and a ratio of 8 is cut to 5.
        /// </summary>
        protected float MoveSpeedMultiplier
        {
            get
            {
                // 이동속도 애니메이션 = 현재스피드 / 기본스피드
                float value = MoveSpeed / StatusSystem.GetBaseValue(StatusType.MoveSpeed);
                value = Mathf.Clamp(value, 0.1f, 5f);

                return value;
            }
        }

        /// <summary>
        /// Status speed times one plus the active crowd-control factor: 2 with a factor of −0.5
        /// gives 1, and with 0.5 gives 3.
        /// </summary>
        public float MoveSpeed
        {
            get
            {
                return GetStatusValue(StatusType.MoveSpeed) * (1f + _currentCcMoveSpeedFactor);
            }
        }

        #endregion Property

        #region Unity Callback

        protected virtual void Awake()
        {
            // Caches the transform for Tf, Position and rotation helpers.
            m_Transform = GetComponent<Transform>();
        }

        public void FixedUpdate()
        {
            // All per-tick logic is skipped outside battle, while paused, and once dead or
            // despawned; subclasses hook in through OnFixedUpdate.
            if (NGameController.IsOutOfBattle || IsDeadOrDespawned || NGameController.isGamePaused)
            {
                return;
            }

            OnFixedUpdate();
        }

        /// <summary>
        /// While sleeping, heals each time the game control tick reaches _sleepCcTickCount and then
        /// schedules the next heal TickSeconds later. Overrides must call this base to keep sleep
        /// healing.
        /// </summary>
        protected virtual void OnFixedUpdate()
        {
            // 수면 회복
            if (IsSleeping && NGameController.GameControlTick >= _sleepCcTickCount)
            {
                CrowdControlData crowdControlData = CrowdControlSystem.GetData(CrowdControlType.Sleep);
                CrowdControlDescSleep crowdControlDescSleep = (CrowdControlDescSleep)crowdControlData.CrowdControlDescription;
                OnSleepHealed(crowdControlDescSleep);

                // 이전 틱에서 중첩되었을 수 있으므로 덮어쓴다            
                _sleepCcTickCount = NGameController.GetGameControlTick(crowdControlDescSleep.TickSeconds);
            }
        }

        protected void Update()
        {
            // While paused, queued animation requests stay pending instead of being played.
            if (NGameController.isGamePaused)
                return;

            OnUpdate();
        }

        /// <summary>
        /// Plays at most one queued request per frame and then clears the slot.
        /// </summary>
        protected virtual void OnUpdate()
        {
            if (_nextAnimation != null)
            {
                PlayAnimation(_nextAnimation);
                _nextAnimation = null;
            }
        }

        #endregion Unity Callback

        #region System Access

        /// <summary>
        /// SkillSystem, StatusSystem, BuffSystem and CrowdControlSystem are created in
        /// InitUnitOnce, ShaderSystem in InitModelSystem and MoveSystem in InitMoveSystem; many
        /// members use them without null checks, so InitUnitOnce must run first.
        /// </summary>
        public SkillSystem SkillSystem { get; protected set; }
        public StatusSystem StatusSystem { get; protected set; }
        public BuffSystem BuffSystem { get; protected set; }
        public CrowdControlSystem CrowdControlSystem { get; protected set; }
        public ShaderSystem ShaderSystem { get; protected set; }
        public MoveSystem MoveSystem { get; private set; }

        #endregion System Access

        // 행동 불능 상태, 짧은 행동불능 애니메이션 -> 뛰는 모션 -> 패스트 포워드 재생 -> 이동가능
        public virtual bool IsSelfMovable()
        {
            // Combines the crowd-control flag with being alive.
            return CrowdControlSystem.State.IsSelfMovable && !IsDeadOrDespawned;
        }

        #region CrowdControl Checker

        /// <summary>
        /// The first five checks ask whether a specific control is present; the rest read flags
        /// from CrowdControlSystem.State.
        /// </summary>
        public bool IsFeared { get { return CrowdControlSystem.Exists(CrowdControlType.Feared); } }
        public bool IsCharged { get { return CrowdControlSystem.Exists(CrowdControlType.Charged); } }
        public bool IsRetreat { get { return CrowdControlSystem.Exists(CrowdControlType.Retreat); } }
        public bool IsSleeping { get { return CrowdControlSystem.Exists(CrowdControlType.Sleep); } }
        public bool IsHidden { get { return CrowdControlSystem.Exists(CrowdControlType.Hidden); } }
        /// <summary>
        /// Dead or despawned units are never targetable, whatever the crowd-control state says.
        /// </summary>
        public bool IsTargetable { get { return !IsDeadOrDespawned && CrowdControlSystem.IsTargetable; } }
        public bool IsSelfMovableCrowdControl { get { return CrowdControlSystem.State.IsSelfMovable; } }
        public bool IsForceCriticalCrowdControl { get { return CrowdControlSystem.State.IsForceCritical; } }
        public bool IsForceMovableCrowdControl { get { return CrowdControlSystem.State.IsForceMovable; } }
        public bool IsGainableExpCrowdControl { get { return CrowdControlSystem.State.IsGainableExp; } }
        public bool IsInvincibleCrowdControl { get { return CrowdControlSystem.State.IsInvincible; } }
        public bool IsImmortalCrowdControl { get { return CrowdControlSystem.State.IsImmortal; } }
        public bool IsUnStoppableCrowdControl { get { return CrowdControlSystem.State.IsUnStoppable; } }
        public bool IsConfusedCrowdControl { get { return CrowdControlSystem.State.IsConfused; } }
        public bool IsSiegeCrowdControl { get { return CrowdControlSystem.State.IsSiege; } }
        public bool IsTaunted { get { return CrowdControlSystem.State.TargetingType == CrowdControlState.Targeting.Taunted; } }

        #endregion CrowdControl Checker

        protected virtual void InitModelView()
        {
            // Starts on model variant 0, the normal form.
            ModelChange(0);
        }

        protected void InitMoveSystem()
        {
            // Reuses an existing MoveSystem by resetting it, so repeated spawns keep the same
            // instance.
            if (MoveSystem != null)
            {
                MoveSystem.Reset();
            }
            else
            {
                MoveSystem = new MoveSystem(this);
            }
        }

        /// <summary>
        /// Starts the shared DefaultAttack cooldown at 0.5 seconds, so a freshly spawned or
        /// re-formed unit waits briefly before its first default attack; skipped when the unit has
        /// no default skills.
        /// </summary>
        private void InitDefaultCoolTime()
        {
            if (DefaultSkillDescMap != null)
            {
                SkillSystem.StartActionCoolTime("DefaultAttack", 0.5f);
            }
        }

        /// <summary>
        /// Each passive skill starts with its own StartCoolTime; null entries are skipped.
        /// </summary>
        private void InitPassiveCoolTime()
        {
            if (PassiveSkillDescMap != null)
            {
                foreach (SkillDescription desc in PassiveSkillDescMap.Values)
                {
                    if (desc == null)
                    {
                        continue;
                    }

                    SkillSystem.StartActionCoolTime(desc.Name, desc.StartCoolTime);
                }
            }
        }

        /// <summary>
        /// Records whether the unit may attack; only when it may and executeSpawnAction is true is
        /// the spawn skill requested.
        /// </summary>
        public void Activate(bool canAttack, bool executeSpawnAction = false)
        {
            this.CanAttack = canAttack;

            if (!CanAttack)
            {
                return;
            }

            if (executeSpawnAction)
            {
                TryExecuteSpawnAction();
            }
        }

        public virtual void ResetHp()
        {
            float maxHp = GetStatusValue(StatusType.MaxHp);
            // MaxHp is truncated to a whole number, so 150.7 becomes 150, while the event still
            // reports the untruncated max.
            Hp = (int)maxHp;

            OnHpChanged(maxHp, 0);
        }

        /// <summary>
        /// Returns the unit to a fresh living state on each spawn: full hp, Idle, cleared sleep
        /// timer and spawn and active-use flags, and reset skill, buff, crowd-control, shader and
        /// move systems. The spawn cooldowns are started last, after SkillSystem.ResetAll, so the
        /// reset does not clear them.
        /// </summary>
        protected virtual void ResetState()
        {
            ResetHp();

            UpdateUnitInfoTickCount = 0;

            State = BasicStateType.Idle;
            SetAnimation(BasicStateType.Idle);

            _sleepCcTickCount = 0;

            _isSpawnActionBusy = false;
            _usingActiveSkill = false;

            SkillSystem.ResetAll();
            BuffSystem.Reset();
            CrowdControlSystem.RemoveAll();
            ShaderSystem.ResetShaderSystem();

            InitMoveSystem();

            InitCoolOnSpawn();
        }

        protected virtual void StopAnimation()
        {
            // Both slots are cleared, so a queued request is not played afterwards and the next
            // PlayAnimation starts with a plain Play.
            _nextAnimation = null;
            _currentAnimation = null;
            if (Animation != null)
            {
                Animation.Stop();
            }
        }

        /// <summary>
        /// Skips models without an Animation component or without the named clip, and, unless
        /// forced, dead or despawned units.
        /// </summary>
        private void PlayAnimation(AnimationInfo info)
        {
            if (Animation == null)
            {
                return;
            }

            string animationName = info.AnimationName;

            // 기본 pose 등 애니메이션 파일이 없는 경우
            if (Animation.GetClip(animationName) == null)
            {
                return;
            }

            if (!info.ForcePlay && IsDeadOrDespawned)
            {
                return;
            }

            // With nothing current it plays directly; the same clip is restarted only if it
            // stopped, so repeated requests do not reset a running loop.
            if (_currentAnimation == null)
            {
                Animation.Play(animationName);
            }
            else if (_currentAnimation.AnimationName == animationName)
            {
                if (!Animation.IsPlaying(animationName))
                {
                    Animation.Play(animationName);
                }
            }
            else
            {
                string moveAnimName = GetAnimationName(BasicStateType.Move);

                // Switching to or from the move animation cross-fades over 0.3 seconds; other
                // switches cut directly.
                if (_currentAnimation.AnimationName == moveAnimName || info.AnimationName == moveAnimName)
                {
                    Animation.CrossFade(animationName, 0.3f);
                }
                else
                {
                    Animation.Play(animationName);
                }
            }

            // Speed is floored at 0.1, so 0 or a negative request still leaves the clip moving.
            Animation[animationName].speed = Mathf.Max(0.1f, info.Speed);
            _currentAnimation = info;
        }

        protected virtual void FixedUpdateOnEachSomeTicks()
        {
        }

        /// <summary>
        /// Ramps the current clip's speed to unitAniSpeed in equal steps per fixed update: from 1
        /// to 0.2 over 2 seconds at 0.02 s per step gives 100 steps of −0.008. If the clip is
        /// already slower, Max lifts it to unitAniSpeed in one step.
        /// </summary>
        private IEnumerator ProcessSlowDownAnimationSpeed(float unitAniSpeed, float duration)
        {
            if (_currentAnimation != null)
            {
                string aniName = _currentAnimation.AnimationName;

                float diffSpeed = unitAniSpeed - Animation[aniName].speed;
                float durationFrame = duration / Time.fixedDeltaTime;
                float decreaseSpeedPerFrame = diffSpeed / durationFrame;

                do
                {
                    Animation[aniName].speed = Mathf.Max(unitAniSpeed, Animation[aniName].speed + decreaseSpeedPerFrame);
                    yield return CoroutineUtility.WaitForFixedUpdate;
                } while (Animation[aniName].speed > unitAniSpeed);
            }
        }

        /// <summary>
        /// Pauses the skill system and replaces any running slow-down with a new 2 second ramp down
        /// to unitAniSpeed.
        /// </summary>
        public void Pause(float unitAniSpeed)
        {
            SkillSystem.Pause();

            // animation
            if (_slowDownCoroutine != null)
            {
                StopCoroutine(_slowDownCoroutine);
            }
            _slowDownCoroutine = ProcessSlowDownAnimationSpeed(unitAniSpeed, 2f);
            StartCoroutine(_slowDownCoroutine);
        }

        /// <summary>
        /// Stops the ramp and puts the current clip back to the speed it was requested with.
        /// </summary>
        public void Resume()
        {
            SkillSystem.Resume();

            // stop slow down
            // 이후에 ResumeAnimation 을 호출하기 때문에 이 부분에서 animation 을 건드릴 필요는 없음.
            if (_slowDownCoroutine != null)

            {
                StopCoroutine(_slowDownCoroutine);
            }

            // animation
            if (_currentAnimation != null)
            {
                string aniName = _currentAnimation.AnimationName;
                Animation[aniName].speed = _currentAnimation.Speed;
            }
        }

        public virtual void OnGameStop()
        {
            // Stops only coroutines started on this component, such as the slow-down ramp and the
            // polymorph restore.
            StopAllCoroutines();
        }

        public virtual void OnBattleFinished()
        {
            // Registered in OnSpawn and removed in OnDespawn.
            CancelCurrentAction();
        }

        #region On Callback

        /// <summary>
        /// Default attack first, then each passive, both from their starting values.
        /// </summary>
        protected void InitCoolOnSpawn()
        {
            InitDefaultCoolTime();
            InitPassiveCoolTime();
        }

        /// <summary>
        /// Spawn order matters: the battle-end subscription and transform are set first, ResetState
        /// rebuilds the living state, the object is activated, onSpawned fires, facing is set in
        /// OnSpawnCompleted, and finally a given skill is executed.
        /// </summary>
        public virtual void OnSpawn(Vector3 position, Vector3 forward, SkillExecutionInfo info, int degree)
        {
            NGameController.onBattleFinished.Add(OnBattleFinished);

            m_posSpawn = position;
            TeamForward = forward;
            _initDegree = degree;


            // Rotation is cleared and position set before ResetState resets the move system, so it
            // starts from the spawn point.
            Tf.rotation = Quaternion.identity;
            Position = position;

            ResetState();
            gameObject.SetActive(true);

            onSpawned.Call(this);
            
            OnSpawnCompleted();

            // A non-null info runs the given skill at once through ExecuteSkillAction_op.
            if (info != null)
            {
                ExecuteSkillAction_op(info);
            }
        }

        /// <summary>
        /// Marks the spawn complete and leaves the collider disabled and non-trigger; facing is
        /// TeamForward turned by _initDegree when that is non-zero, else TeamForward itself.
        /// </summary>
        protected virtual void OnSpawnCompleted()
        {
            IsSpawnCompleted = true;
            Collider.enabled = false;
            Collider.isTrigger = false;
            
            if (_initDegree != 0)
            {
                Vector3 targetDegree = UnityUtility.GetRotatedVector3(TeamForward, _initDegree);
                LookAtDirection(targetDegree);
            }
            else
            {
                LookAtTeamFowardDirection();
            }
        }

        /// <summary>
        /// Forces Despawned and an idle pose even after death, parks the transform at (1000,
        /// −1000), refreshes hp listeners, clears the target, disables the collider and empties the
        /// attack-object cache before onDespawned fires.
        /// </summary>
        public virtual void OnDespawn(bool despawnedBySkill = false, float gainedManaPercent = 0.0f)
        {
            NGameController.onBattleFinished.Delete(OnBattleFinished);
            ShaderSystem.TryRemoveShader(ShaderTypeFlag.Default);

            SetState(BasicStateType.Despawned, true);
            SetAnimation(BasicStateType.Idle, 1, true);

            Tf.localPosition = new Vector3(1000f, -1000f);

            OnHpChanged(GetStatusValue(StatusType.MaxHp), 0);

            CurrentTarget = null;

            IsSpawnCompleted = false;
            Collider.enabled = false;
            Collider.isTrigger = false;

            _colliderAttackObjectMap.Clear();

            onDespawned.Call(this, despawnedBySkill);
        }

        public virtual void OnDead(NUnitObject attackUnitObj, int attackSpellCardId, bool isDropExp, bool isDeathMotionSkip = false)
        {
            // SetState to Dead also removes all crowd controls and cancels the current action, so
            // the forced death pose is not blocked by a control animation.
            SetState(BasicStateType.Dead);
            SetAnimation(isDeathMotionSkip ? BasicStateType.Idle : BasicStateType.Dead, 1, true);

            BuffSystem.OnDead();
            CrowdControlSystem.OnDead();

            // Buff and crowd-control death hooks run before either death event fires.
            onMyDead.Call();
            onDead.Call(this, attackUnitObj, attackSpellCardId, isDropExp);

            bool needWait = !isDeathMotionSkip;

            // ProcessDead runs on the scene's coroutine runner rather than this component; the
            // death motion is skipped when isDeathMotionSkip is true.
            SceneBase.ReqStartCoroutine(ProcessDead(needWait));
        }

        /// <summary>
        /// Applies a synchronized hp change: a unit already at 0 hp ignores it, the shield absorbs
        /// what it can first, and the result is clamped between a floor and MaxHp.
        /// </summary>
        public virtual void OnSyncUpdateHp(float diffHp, int sourceId, int sourceSpellCardId)
        {
            if (Hp <= 0)
            {
                return;
            }

            diffHp = BuffSystem.TryUsingShieldHp(diffHp);

            float maxHp = GetStatusValue(StatusType.MaxHp);
            // The floor is 1 while an immortal control is active, otherwise 0: Hp 50, change −80
            // and MaxHp 100 give 0 normally and 1 when immortal; a heal of +80 gives 100.
            Hp = System.Math.Max(System.Math.Min(Hp + diffHp, maxHp), IsImmortalCrowdControl?1:0);

            OnHpChanged(maxHp, diffHp);

            var isDead = Hp <= 0;

            var sourceUnit = NGameController.FindUnit(sourceId);
            // Only a lethal negative change from a known source triggers that source's KillTarget
            // passive.
            if (diffHp < 0 && sourceUnit != null && isDead)
            {
                sourceUnit.OnKillTarget();
            }
            
            if (isDead)
            {
                // Reaching 0 hp sends the dead-unit sync request instead of calling OnDead
                // directly.
                NPlayMessageReceiver.ReqSyncDeadUnitObject(Id, sourceId, sourceSpellCardId);
            }
        }

        // 위치 값을 강제로 설정하여서 싱크 훞들 수 있기 때문에
        // 이동중일때는 현재위치를 클라이언트에 보냄.
        // self move를 하지 않을 경우 지속적으로 ANGLE_ID_UPDATE_POSITION이 갱신됨.
        public bool SyncUpdatePosition()
        {
            // Returns true whenever a MoveSystem exists, even for a dead unit where nothing is
            // sent; false only without one.
            if (MoveSystem != null)
            {
                if (!IsDeadOrDespawned)
                {
                    NPlayMessageReceiver.ReqSyncUpdatePosition(Id, Tf);
                }
                return true;
            }
            return false;
        }
        public void OnSyncUpdatePosition(Vector3 position)
        {
            // Snaps to the synchronized position and forces a retarget from there.
            Position = position;
            UpdateCurrentTarget(true);
        }
        protected void OnSleepHealed(CrowdControlDescSleep desc)
        {
            // Heal is MaxHp × HealPercentage truncated: 1000 × 0.05 gives 50. The null argument
            // makes the source id −1.
            int healValue = (int)(GetStatusValue(StatusType.MaxHp) * desc.HealPercentage);
            UpdateHp(healValue, null);
        }

        protected virtual void OnSkillActionStarted()
        {
            // Entering Action makes the unit non-pushable until the action finishes.
            SetState(BasicStateType.Action);
        }

        /// <summary>
        /// Called by SkillSystem when an action ends: only a unit still in Action goes back to
        /// Idle, so a dead or moving unit keeps its state.
        /// </summary>
        protected void OnSkillActionFinished(SkillDescription skillDesc, SkillActionType skillActionType)
        {
            // NOTICE:: this.SetStateAndAnimation(this.State); -> this.SetStateAndAnimation(BasicStateType.Idle);
            //          State.Action 상태에서만 원래 상태로 변경되어야 함.

            if (State == BasicStateType.Action)
            {
                SetStateAndAnimation(BasicStateType.Idle);
            }

            // Spawn and active actions each remove their own shader; active also clears
            // _usingActiveSkill, which releases a waiting UnsetPolymorphed.
            if (skillActionType == SkillActionType.Spawn)
            {
                ShaderSystem.TryRemoveShader(ShaderTypeFlag.SpawnSkill);
            }

            if (skillActionType == SkillActionType.Active)
            {
                _usingActiveSkill = false;
                ShaderSystem.TryRemoveShader(ShaderTypeFlag.ActiveSkill);
            }

            // Finishing a Dead-triggered skill releases the wait in ProcessDead.
            if (skillDesc.SkillTrigger != null
                && skillDesc.SkillTrigger.TriggerEventType == TriggerEventType.Dead)
            {
                _waitingDeadActionFinished = false;
            }
        }

        protected void OnSkillActionCanceled(SkillActionType skillActionType)
        {
        }

        /// <summary>
        /// Enter and Stay both call the same processing, so an overlapping attack object is
        /// processed on every physics step while it overlaps.
        /// </summary>
        protected virtual void OnTriggerEnter(Collider other)
        {
            OnTriggerAttackObjectEnter(other);
        }

        protected virtual void OnTriggerStay(Collider other)
        {
            OnTriggerAttackObjectEnter(other);
        }

        protected void OnCollision(Vector3 collisionPosition, NAttackObject attackObject)
        {
            // Collision handling runs as a coroutine on the scene runner.
            SceneBase.ReqStartCoroutine(ProcessCollisionInternal(collisionPosition, attackObject));
        }

        public void OnDamage(BehaviourDescDamage damageDesc, Vector3 collisionPosition, SkillSystem.Argument arg)
        {
            // Entry point for damage behaviours; the work runs in ProcessDamageInternal on the
            // scene runner.
            SceneBase.ReqStartCoroutine(ProcessDamageInternal(damageDesc, collisionPosition, arg));
        }

        private void OnKillTarget()
        {
            // Invoked on the source unit from OnSyncUpdateHp when it lands a lethal hit.
            TryExecutePassiveAction(TriggerEventType.KillTarget);
        }

        #endregion On Callback

        #region Private

        /// <summary>
        /// For callers that already hold the attack object; bypasses the collider cache.
        /// </summary>
        public virtual void TriggerAttackObjectEnter_op(NAttackObject attackObject)
        {
            if (IsDeadOrDespawned)
            {
                return;
            }

            OnTriggerAttackObjectProcess(attackObject, attackObject.Collider);
        }

        private void OnTriggerAttackObjectEnter(Collider other)
        {
            if (IsDeadOrDespawned)
            {
                return;
            }

            // The instance id keys the cache, so GetComponent runs once per collider even when the
            // result is null.
            int attackObjectId = other.GetInstanceID();
            NAttackObject attackObject;
            if (!_colliderAttackObjectMap.TryGetValue(attackObjectId, out attackObject))
            {
                attackObject = other.gameObject.GetComponent<NAttackObject>();
                _colliderAttackObjectMap[attackObjectId] = attackObject;
            }

            OnTriggerAttackObjectProcess(attackObject, other);
        }

        /// <summary>
        /// Rejects missing, destroyed or not-yet-ready attack objects and invalid target types, and
        /// also skips when the object uses predetermined targets but has none, has a target list
        /// without this unit, or collides with the map only. The hit point is the collider bounds
        /// point closest to this unit.
        /// </summary>
        protected void OnTriggerAttackObjectProcess(NAttackObject argAttackObject, Collider other)
        {
            if (argAttackObject == null || argAttackObject.IsDestroyed)
            {
                return;
            }

            // 콜라이더가 켜지고 꺼진 후 충돌 골백에서 오류 발생.
            if (!argAttackObject.IsColliderReady)
            {
                return;
            }

            // 타겟 타입이 틀리면 충돌 처리 하지 않음.
            if (!argAttackObject.IsValidTarget(this))
            {
                return;
            }

            // 현재 對 타게팅 되어있음.
            if (argAttackObject.UseDeterminedTargets && argAttackObject.Targets.Count == 0
                || argAttackObject.Targets.Count > 0 && !argAttackObject.Targets.Contains(this)
                || argAttackObject.CollisionTargetType == CollisionTargetType.MapOnly)
            {
                return;
            }

            // 맞은 위치 찾기.
            // ClosestPointOnBounds - 큰 콜라이더에 대비하여 근사치를 찾기.

            var closestPointOnBounds = other.ClosestPointOnBounds(this.Tf.position);
            OnCollision(closestPointOnBounds, argAttackObject);
        }

        /// <summary>
        /// Shield buffs only refresh hp listeners, since ShieldHp comes from BuffSystem; normal
        /// buffs with status data are registered in StatusSystem under the buff's name, which
        /// OnBuffRemoved uses to take them off.
        /// </summary>
        protected void OnBuffAdded(BehaviourDescBuff desc, StatusData[] statusDatas)
        {
            switch (desc.Category)
            {
                case BuffCategory.ShieldHp:
                    OnHpChanged(GetStatusValue(StatusType.MaxHp), 0);
                    break;
                case BuffCategory.Normal:
                    if (statusDatas != null)
                    {
                        StatusSystem.OnBuffAdded(desc.Name, statusDatas);
                    }
                    break;
            }
        }

        /// <summary>
        /// Removal is keyed on the description's StatusChangeDatas, not on the values passed when
        /// the buff was added.
        /// </summary>
        protected void OnBuffRemoved(BehaviourDescBuff desc, StatusSystem.Category statusCategory)
        {
            switch (desc.Category)
            {
                case BuffCategory.ShieldHp:
                    OnHpChanged(GetStatusValue(StatusType.MaxHp), 0);
                    break;
                case BuffCategory.Normal:
                    if(desc.StatusChangeDatas != null)
                        StatusSystem.OnBuffRemoved(desc.Name);
                    break;
            }
        }

        /// <summary>
        /// Debuffs are registered in StatusSystem under the description's name, the key
        /// OnDebuffRemoved uses.
        /// </summary>
        protected void OnDebuffAdded(BehaviourDescBuff desc, StatusData[] statusDatas)
        {
            if (statusDatas != null)
            {
                StatusSystem.OnDebuffAdded(desc.Name, statusDatas);
            }
        }

        protected void OnDebuffRemoved(BehaviourDescBuff desc)
        {
            if (desc.StatusChangeDatas != null)
            {
                StatusSystem.OnDebuffRemoved(desc.Name);
            }
        }

        // 주의: StatusSystem 에 update 이벤트가 있지만 모두 다 직접 구현돼있음.
        protected virtual void ApplyStatusChanged(StatusType type, float value)
        {
            // Max-hp changes refresh hp listeners; charge-speed and attack-speed changes make
            // SkillSystem recompute timers that were derived from the old value.
            switch (type)
            {
                case StatusType.MaxHp:
                    OnHpChanged(value, 0);
                    break;
                case StatusType.SkillChargeSpeed:
                    // NOTICE:: SkillChargeSpeed 즉시 적용되지 않으므로. 재계산된 수치로 갱신해 줘야 함.
                    
                    SkillSystem.UpdateSkillChargeTimer();
                    break;
                case StatusType.AttackSpeed:
                    // NOTICE:: AttackSpeed 즉시 적용되지 않으므로. 재계산된 수치로 갱신해 줘야 함.
                    SkillSystem.UpdateDefaultAttackCoolTimer();
                    break;
                case StatusType.ManaRegenerationSpeed:
                    // NOTICE:: 별도 재계산 불필요
                    break;

                default:
                    break;
            }

        }

        protected void OnStatusChanged(StatusType type, float value)
        {
            // The unit reacts first, then listeners are told.
            ApplyStatusChanged(type, value);

            onStatusChanged.Call(this, type, value);
        }

        // statusFactor Change 는 status system 이 자동으로 처리해 줌. 단 그 외 추가 처리가 필요한 경우 method 추가하는 방식으로 함.
        // desc 에 따라 호출하는 method 가 다름
        protected void OnCrowdControlAdded(CrowdControlDescription desc, SkillSystem.Argument arg, CrowdControlState.Animation prevAnimationType)
        {
            // A running skill action is cancelled before anything else when the controls now
            // present allow cancelling.
            if (CrowdControlSystem.IsSkillCancelable)
            {
                CancelCurrentAction();
            }

            CrowdControlType descType = desc.Type;
            CrowdControlState state = CrowdControlState.Table[descType];

            // Controls with their own shader switch to it; Default means none.
            if (state.ShaderType != ShaderTypeFlag.Default)
            {
                ShaderSystem.TryChangeShader(state.ShaderType);
            }

            // prevAnimationType is the animation priority before this control, curAnimationType
            // after. Movement controls take over movement when the priority did not drop, and the
            // animation changes only when it rose, so a weaker control is recorded but not shown.
            CrowdControlState.Animation curAnimationType = CrowdControlSystem.State.AnimationType;
            switch (descType)
            {
                case CrowdControlType.Sleep:
                    {
                        CrowdControlDescSleep descSleep = desc as CrowdControlDescSleep;
                        if (descSleep != null)
                        {
                            // First heal is scheduled TickSeconds from now, overwriting any
                            // earlier schedule.
                            _sleepCcTickCount = NGameController.GetGameControlTick(descSleep.TickSeconds);
                        }

                        break;
                    }

                case CrowdControlType.Feared:
                    {
                        CrowdControlDescFeared descFeared = desc as CrowdControlDescFeared;
                        if (descFeared != null)
                        {
                            // Each movement control saves its factor even when it does not take
                            // over, so it can take over later when a stronger control ends.
                            _fearMoveSpeedFactor = descFeared.MoveSpeedFactor;

                            if ((int)prevAnimationType <= (int)curAnimationType)
                            {
                                _currentCcMoveSpeedFactor = _fearMoveSpeedFactor;
                                MoveSystem.TryChangeState(MoveStateType.Fear, null, null, 0, 0);
                                SetState(BasicStateType.Move);
                            }
                        }
                        break;
                    }

                case CrowdControlType.Charged:
                    {
                        CrowdControlDescCharged descCharged = desc as CrowdControlDescCharged;
                        if (descCharged != null)
                        {
                            _chargeMoveSpeedFactor = descCharged.MoveSpeedFactor;

                            if ((int)prevAnimationType <= (int)curAnimationType)
                            {
                                _currentCcMoveSpeedFactor = _chargeMoveSpeedFactor;
                                MoveSystem.TryChangeState(MoveStateType.Charge, null, null, 0, 0);
                                SetState(BasicStateType.Move);
                            }
                        }

                        break;
                    }

                case CrowdControlType.Retreat:
                    {
                        CrowdControlDescRetreat descRetreat = desc as CrowdControlDescRetreat;
                        if (descRetreat != null)
                        {
                            _retreatMoveSpeedFactor = descRetreat.MoveSpeedFactor;

                            float distance = descRetreat.MinimumRetreatDistance;
                            // Retreat target lies behind the unit: at x 5 with distance 3, a
                            // PlayerLeft unit retreats to 2 and the other side to 8.
                            RetreatEndPositionX = this.TeamSide == TeamSide.PlayerLeft
                                ? Tf.position.x - distance
                                : Tf.position.x + distance;

                            if ((int)prevAnimationType <= (int)curAnimationType)
                            {
                                _currentCcMoveSpeedFactor = _retreatMoveSpeedFactor;
                                MoveSystem.TryChangeState(MoveStateType.Retreat, null, null, 0, 0);
                                SetState(BasicStateType.Move);
                            }
                        }
                        break;
                    }

                case CrowdControlType.Confused:
                    {
                        CrowdControlDescConfuesd descConfused = desc as CrowdControlDescConfuesd;
                        if (descConfused != null)
                        {
                            _confusedMoveSpeedFactor = descConfused.MoveSpeedFactor;

                            if ((int)prevAnimationType <= (int)curAnimationType)
                            {
                                _currentCcMoveSpeedFactor = _confusedMoveSpeedFactor;
                                MoveSystem.TryChangeState(MoveStateType.Confused, null, null, 0, 0);
                                // Confusion retargets at once with force, since FindNewTarget then
                                // searches the unit's own side.
                                UpdateCurrentTarget(true);
                            }
                        }
                        break;
                    }

                case CrowdControlType.Taunted:
                case CrowdControlType.Aiming:
                case CrowdControlType.Siege:
                    {
                        // These controls change whom the unit must target, so the target is
                        // recomputed without forcing.
                        UpdateCurrentTarget(false);
                        break;
                    }

                case CrowdControlType.KnockBackAirborne:
                case CrowdControlType.ReverseKnockBackAirborne:
                case CrowdControlType.Airborne:
                    {
                        CrowdControlDescForceMove descForceMove = (CrowdControlDescForceMove)desc;
                        // Destination is the hit direction times MoveDistance from the current
                        // position: a unit-length direction with MoveDistance 3 lands 3 units
                        // away.
                        Vector3 dest = Position + (arg.Direction * descForceMove.MoveDistance);
                        float height = descForceMove.MoveHeight;

                        // 보스는 넉백 높이를 적용하지 않음.
                        if ((m_unitData != null)
                            && (m_unitData.UnitObjectType == UnitObjectType.EnemyBoss))
                        {
                            height = 0.0f;
                        }

                        MoveSystem.TryChangeState(MoveStateType.KnockBack, null, dest, descForceMove.MoveDurationSeconds,
                            height);

                        // stun 을 추가해줌. skill 시전 중지
                        AddStunCrowdControlState(arg, desc.GetDurationSeconds(arg.Actor != null ? arg.Actor.UnitLevel : 1));
                    }
                    break;

                case CrowdControlType.GrabAirborne:
                    {
                        CrowdControlDescForceMove descForceMove = (CrowdControlDescForceMove)desc;
                        // Moves along the direction by its length minus MoveDistance: a direction
                        // of length 6 with MoveDistance 1 moves the unit 5 units.
                        float distanceFactor = arg.Direction.magnitude - descForceMove.MoveDistance;
                        Vector3 direction = arg.Direction.normalized;
                        Vector3 dest = Position + (direction * distanceFactor);

                        MoveSystem.TryChangeState(MoveStateType.KnockBack, null, dest,
                            descForceMove.MoveDurationSeconds, descForceMove.MoveHeight);

                        // stun 을 추가해줌. skill 시전 중지
                        AddStunCrowdControlState(arg, desc.GetDurationSeconds(arg.Actor != null ? arg.Actor.UnitLevel : 1));
                    }
                    break;

                case CrowdControlType.Polymorphed:
                {
                    SetPloymorphed(desc);
                    break;
                }
            }

            // The control's animation is shown only when it raised the priority.
            if ((int)prevAnimationType < (int)curAnimationType)
            {
                SetAnimationIfCcState(state.AnimationType);
            }
        }

        protected void OnCrowdControlUpdated(CrowdControlDescription desc)
        {
            // Same cancel rule as when a control is added.
            if (CrowdControlSystem.IsSkillCancelable)
            {
                CancelCurrentAction();
            }
        }

        /// <summary>
        /// Removes the control's shader and undoes its side effects: the sleep schedule is cleared,
        /// targeting controls force a retarget, and polymorph is reversed by a coroutine.
        /// </summary>
        protected void OnCrowdControlRemoved(CrowdControlDescription desc)
        {
            CrowdControlType descType = desc.Type;
            CrowdControlState state = CrowdControlState.Table[descType];

            if (state.ShaderType != ShaderTypeFlag.Default)
            {
                ShaderSystem.TryRemoveShader(state.ShaderType);
            }

            switch (descType)
            {
                case CrowdControlType.Sleep:
                    _sleepCcTickCount = 0;
                    break;
                case CrowdControlType.Taunted:
                case CrowdControlType.Aiming:
                case CrowdControlType.Siege:
                case CrowdControlType.Confused:
                    // 즉시 이전에 타게팅 했던 대상을 찾음. 이전 대상이 null 이어도 그대로 진행. 타게팅 대상 못 찾으면 공격 안 함
                    UpdateCurrentTarget(true);
                    break;
                case CrowdControlType.Polymorphed:
                    StartCoroutine(UnsetPolymorphed(desc));
                    break;
            }

            // When the unit may move itself again, the remaining movement control takes over in
            // fixed priority: fear, then charge, then retreat, then confusion; with none left the
            // speed factor goes back to 0.
            if (CrowdControlSystem.State.IsSelfMovable)
            {
                if (IsFeared)
                {
                    _currentCcMoveSpeedFactor = _fearMoveSpeedFactor;
                    MoveSystem.TryChangeState(MoveStateType.Fear, null, null, 0, 0);
                }
                else if (IsCharged)
                {
                    _currentCcMoveSpeedFactor = _chargeMoveSpeedFactor;
                    MoveSystem.TryChangeState(MoveStateType.Charge, null, null, 0, 0);
                }
                else if (IsRetreat)
                {
                    _currentCcMoveSpeedFactor = _retreatMoveSpeedFactor;
                    MoveSystem.TryChangeState(MoveStateType.Retreat, null, null, 0, 0);
                }
                else if (IsConfusedCrowdControl)
                {
                    _currentCcMoveSpeedFactor = _confusedMoveSpeedFactor;
                    MoveSystem.TryChangeState(MoveStateType.Confused, null, null, 0, 0);
                }
                else
                {
                    _currentCcMoveSpeedFactor = 0f;
                }
            }

            // Re-applies whatever animation the remaining controls call for, or the plain state
            // animation when none do.
            SetAnimationIfCcState(CrowdControlSystem.State.AnimationType);
        }

        public void OnMoveActionExecuted(Vector3 destination, float durationSeconds)
        {
            // Hands a skill-driven move to MoveSystem as an Action move lasting durationSeconds.
            MoveSystem.TryChangeState(MoveStateType.Action, null, destination, durationSeconds, 0);
        }

        #region Skill Internal

        public bool IsActiveSkillAvailableGrade
        {
            get
            {
                // Always true, so every check gated on it passes.
                return true;
            }
        }

        #endregion Skill Internal

        // UI 에서 100% 기준으로 나타내질 때까지의 시간
        public float GetActiveSkillCoolTimeProgress()
        {
            if (ActiveSkillDesc != null && IsActiveSkillAvailableGrade)
            {
                return SkillSystem.GetCoolTimeProgress(ActiveSkillDesc.Name);
            }
            return 0;
        }

        // 스킬이 발동 상태이며 마나 소모가 가능한가
        public bool IsActiveSkillAvailable()
        {
            // Available means the unit has an active skill whose cooldown is not running; mana is
            // not checked.
            if (ActiveSkillDesc == null)
            {
                return false;
            }

            string actionName = ActiveSkillDesc.Name;
            
            if (!IsActiveSkillAvailableGrade)
            {
                return false;
            }

            return SkillSystem.IsActionCoolTime(actionName) == false;
        }

        public void UpdateActiveCoolTimeProgress(string actionName, float diffPercent, bool showFloatText)
        {
            if (!IsActiveSkillAvailableGrade)
            {
                return;
            }

            // Changes the named action's cooldown progress by diffPercent through SkillSystem.
            SkillSystem.SetActionCoolTimeProgress(actionName, diffPercent);
        }

        public void ReduceCoolTimeProgress(string argActionName, float argAmount)
        {
            SkillSystem.ReduceActionCoolTimeProgress(argActionName, argAmount);
        }

        public bool IsActiveSkillActivated()
        {
            if (IsDeadOrDespawned || !IsActiveSkillAvailableGrade)
            {
                return false;
            }

            // Requires cooldown progress of at least 1 and SkillSystem's execution check.
            return GetActiveSkillCoolTimeProgress() >= 1 && SkillSystem.CheckExecuteSkill(ActiveSkillDesc, SkillActionType.Active, TriggerEventType.None);
        }

        /// <summary>
        /// 아직 '마나 체크' 는 안 함
        /// </summary>
        public bool CanExecuteActiveAction()
        {
            if (IsDeadOrDespawned || !IsActiveSkillAvailableGrade)
            {
                return false;
            }

            return SkillSystem.CheckExecuteSkill(ActiveSkillDesc, SkillActionType.Active, TriggerEventType.None);
        }

        /// <summary>
        /// Full gate for the active skill: no outstanding active request, SkillSystem's execution
        /// check and enough mana at GetActiveMana. UI entry points pass true for argNoticeEvent and
        /// TryExecuteActiveAuto passes false.
        /// </summary>
        public bool CheckExecuteActiveAction(bool argNoticeEvent = false)
        {
            if (_isActiveActionBusy)
            {
                return false;
            }

            var activeDesc = ActiveSkillDesc;
            if (!SkillSystem.CheckExecuteSkill(ActiveSkillDesc, SkillActionType.Active, TriggerEventType.None, argNoticeEvent))
            {
                return false;
            }
            
            return NUserManager.HasEnoughMana(GetActiveMana(), argNoticeEvent);
        }

        // 액티브 사용시점에 호출됨.
        public void ConsumeActiveSkillEnergy()
        {
            // Turns the charge duration into a tick count from now: end tick 150 at tick 100 gives
            // a 50 tick cooldown. Mana is spent right after.
            int endTick = NGameController.GetExecutionGameControlTick(ActiveSkillChargeDurationTime);
            int durationTick = endTick - NGameController.GameControlTick;
            SkillSystem.StartActionCoolTime(ActiveSkillDesc.Name, durationTick);

            // 현재 마나 소모와 쿨타임 소모 사이에 쿨타임 사용할때 유리한 버그가 있음
            NUserManager.UseMana(GetActiveMana());
        }

        // UI 가 아닌 자동으로 사용해야 하는 경우
        // 사용했으면 true, 사용하지 않았으면 false
        public bool TryExecuteActiveAuto()
        {
            // A live current target is required, since area skills aim at its position.
            if (CurrentTarget == null || CurrentTarget.IsDeadOrDespawned)
            {
                return false;
            }

            // 마나 체크 도합 함께 하는 함수
            if (CheckExecuteActiveAction(false) == false)
            {
                return false;
            }

            Vector3 position = Vector3.zero;
            NUnitObject[] inputTargets = null;

            var desc = ActiveSkillDesc;
            // Area skills are cast at the current target's position and gather targets there;
            // without a targeting description auto use is skipped.
            if (desc.CastPositionType == CastPositionType.SpawableArea)
            {
                if (ActiveSkillDesc.TargetDescForTargeting == null)
                {
                    return false;
                }

                position = CurrentTarget.Position;
                inputTargets = ActiveSkillDesc.TargetDescForTargeting.GetTargetsArray(this, position, true);
            }
            else if (desc.TargetingSpecForTrigger != null && desc.TargetingSpecForTrigger.ObjectType == UnitObjectTypeFlag.Castle && desc.TargetingSpecForTrigger.Side == TargetSideTypeFlag.Ally)
            {
                // For skills that aim at the allied castle and contain a recover behaviour, auto
                // use waits until the castle is at or below 70 percent: 800 of 1000 (0.8) is
                // skipped, 700 (0.7) fires. A missing castle or non-positive max hp also skips.
                if (desc.ActionDescription != null && desc.ActionDescription.BehaviourDescriptions != null)
                {
                    var bdLength = desc.ActionDescription.BehaviourDescriptions.Length;
                    for (int i = 0; i < bdLength; i++)
                    {
                        if (desc.ActionDescription.BehaviourDescriptions[i] is BehaviourDescRecover)
                        {
                            if (PlayScene.castle == null)
                            {
                                return false;
                            }
                            var maxHp = PlayScene.castle.GetStatusValue(StatusType.MaxHp);
                            if (maxHp <= 0)
                            {
                                return false;
                            }
                            var castleHpRate = PlayScene.castle.Hp / maxHp;
                            if (castleHpRate > 0.7f)
                            {
                                return false;
                            }
                            break;
                        }
                    }
                }
            }
            
            SendExecuteActiveAction(position, inputTargets);
            return true;
        }

        // UI 에서 발동됨. 적은 AI에서 발동됨.
        public void TryExecuteActiveAction()
        {
            // Area-cast skills only raise onSkillCastPosition and send nothing here; the overload
            // that takes a position and targets sends the request.
            if (CheckExecuteActiveAction(true) == false)
            {
                return;
            }

            SkillDescription desc = ActiveSkillDesc;
            if (desc.CastPositionType == CastPositionType.SpawableArea)
            {
                // UI 에서 타켓 설정하기
                onSkillCastPosition.Call(this, desc);
            }
            else
            {
                SendExecuteActiveAction(Vector3.zero, null);
            }
        }

        public void TryExecuteActiveAction(Vector3 inputPosition, NUnitObject[] inputTarget)
        {
            if (CheckExecuteActiveAction(true) == false)
            {
                return;
            }

            SendExecuteActiveAction(inputPosition, inputTarget);
        }

        /// <summary>
        /// Marks the active request outstanding, starts the cooldown and spends mana before the
        /// request goes out; ExecuteSkillAction_op clears the busy flag when the execution arrives.
        /// </summary>
        public void SendExecuteActiveAction(Vector3 inputPosition, NUnitObject[] inputTarget)
        {
            if (_isActiveActionBusy)
            {
                return;
            }
            _isActiveActionBusy = true;

            // The end tick is taken before ConsumeActiveSkillEnergy starts the cooldown, from the
            // charge duration as read at this moment.
            int endTick = NGameController.GetExecutionGameControlTick(ActiveSkillChargeDurationTime);
            ConsumeActiveSkillEnergy();

            int[] inputTargetIds;
            if (inputTarget != null)
            {
                inputTargetIds = new int[inputTarget.Length];
                // A null entry leaves id 0 in its slot, since the int array starts zeroed.
                for (int index = 0, count = inputTarget.Length; index < count; index++)
                {
                    if (inputTarget[index] == null)
                    {
                        continue;
                    }
                    inputTargetIds[index] = inputTarget[index].Id;
                }
            }
            else
            {
                inputTargetIds = new int[0];
            }

            // −1 stands for no specific skill id; the request carries current and predicted
            // positions and the end tick.
            NPlayMessageReceiver.ReqExecuteSkill(Id, SkillActionType.Active, -1, inputTargetIds, Position, PredictedPosition, inputPosition, endTick, TriggerEventType.None);
        }

        /// <summary>
        /// Sends the spawn skill at most once until its execution arrives; there is no cooldown and
        /// the end tick is 0.
        /// </summary>
        protected virtual bool TryExecuteSpawnAction()
        {
            if (SpawnSkillDesc == null)
            {
                return false;
            }

            if (_isSpawnActionBusy)
            {
                return false;
            }

            if (!SkillSystem.CheckExecuteSkill(SpawnSkillDesc, SkillActionType.Spawn, TriggerEventType.None))
            {
                return false;
            }

            _isSpawnActionBusy = true;

            int[] inputTargets = new int[0];
            NPlayMessageReceiver.ReqExecuteSkill(Id, SkillActionType.Spawn, -1, inputTargets, Position, PredictedPosition, Vector3.zero, 0, TriggerEventType.None);

            return true;
        }

        /// <summary>
        /// Picks and sends a passive skill for the trigger. Dead triggers skip the busy,
        /// crowd-control and pending checks so a death passive can still fire; no passive fires
        /// during a spawn action.
        /// </summary>
        protected virtual bool TryExecutePassiveAction(TriggerEventType triggerEventType)
        {
            if (_existPassiveSkillDescMapByTriggerEvent.ContainsKey(triggerEventType) == false)
            {
                return false;
            }

            if (IsInSpawnAction)
            {
                return false;
            }

            if (triggerEventType != TriggerEventType.Dead)
            {
                if (_isPassiveActionBusy)
                {
                    return false;
                }

                if (CrowdControlSystem.State.IsSkillCastable == false)
                {
                    return false;
                }

                if (this.SkillSystem.IsPendingAction)
                {
                    return false;
                }
            }

            // SkillSystem picks the executable passive for this trigger; a negative id means none.
            int skillId = SkillSystem.GetExecutableSkillId(PassiveSkillDescMap.Values, SkillActionType.Passive, triggerEventType);

            if (skillId < 0)
            {
                return false;
            }

            SkillDescription desc = PassiveSkillDescMap[skillId];
            IList<NUnitObject> targets = SkillSystem.GetTargets(desc, false);

            // Null targets are dropped; a null list sends an empty id array.
            int[] targetIds = targets != null ? targets.Where(t => t != null).Select(t => t.Id).ToArray() : new int[0];

            // A taunted unit fires only if the passive's targets include the taunting unit; with
            // no target list it does not fire.
            if (triggerEventType != TriggerEventType.Dead && this.IsTaunted)
            {
                    if (targets == null)
                    {
                        return false;
                    }

                    NUnitObject tauntedTarget = this.CurrentTarget;

                    if (tauntedTarget != null && !targets.Any(t => t.Id == tauntedTarget.Id))
                    {
                        return false;
                    }
                
            }

            // The cooldown runs from now until the end tick sent with the request.
            int endTick = NGameController.GetExecutionGameControlTick(desc.CoolTime);
            int durationTick = endTick - NGameController.GameControlTick;
            SkillSystem.StartActionCoolTime(desc.Name, durationTick);
            NPlayMessageReceiver.ReqExecuteSkill(Id, SkillActionType.Passive, skillId, targetIds, Position, PredictedPosition, Vector3.zero, endTick, triggerEventType);

            _isPassiveActionBusy = true;

            return true;
        }

        /// <summary>
        /// Sends a default attack when the shared cooldown has almost ended, the predicted target
        /// is in range, controls allow attacking and no action is pending.
        /// </summary>
        protected virtual bool TryExecuteDefaultAction()
        {
            if (DefaultSkillDescMap == null)
            {
                return false;
            }

            if (_isPassiveActionBusy)
            {
                return false;
            }

            // 이전 액션 사용후 남은 쿨타임이 있으면, 쿨타임이 끝날때까지 대기.
            // 예외 - 미설정된 쿨타임, 짧은 쿨타임
            float remCoolTime = SkillSystem.RemainActionCoolTime("DefaultAttack");
            // A remaining cooldown no longer than one game tick delay is treated as finished, so
            // the attack is not late by a tick.
            if (remCoolTime > NGameController.GameTickDelayTime)
            {
                return false;
            }

            if (IsPredictedTargetInAttackRange == false)
            {
                return false;
            }

            if (!CrowdControlSystem.State.IsDefaultAttackable)
            {
                return false;
            }

            if (this.SkillSystem.IsPendingAction)
            {
                return false;
            }

            SkillDescription desc = SkillSystem.GetExecutableSkill_op(DefaultSkillDescMap.Values, SkillActionType.Default, TriggerEventType.Update);

            if (desc == null)
            {
                return false;
            }

            int endTick = NGameController.GetExecutionGameControlTick(GetDefaultAttackCooltime(desc));
            int durationTick = endTick - NGameController.GameControlTick;
            // The cooldown starts before targets are collected, so a return below for lack of
            // targets still leaves it running.
            SkillSystem.StartDefaultAttackCoolTime("DefaultAttack", durationTick, desc);

            int[] targetIds;
            // Taunted units attack only the taunting target; otherwise SkillSystem fills the
            // _targets buffer.
            if (IsTaunted)
            {
                NUnitObject statusTarget = CurrentTarget;

                if (statusTarget == null)
                {
                    return false;
                }

                targetIds = new[] { statusTarget.Id };
            }
            else
            {
                SkillSystem.GetTargets_op(_targets, desc, false);

                if (_targets.Count < 1)
                {
                    return false;
                }

                targetIds = _targets.Where(t => t != null).Select(t => t.Id).ToArray();
            }

            NPlayMessageReceiver.ReqExecuteSkill(Id, SkillActionType.Default, desc.Id, targetIds, Position, PredictedPosition, Vector3.zero, endTick, TriggerEventType.None);

            return true;
        }

        /// <summary>
        /// Applies a skill execution that came back from a request: resolves target ids into
        /// _targets, picks the description by action type and clears that type's busy flag, then
        /// checks, prepares and runs the skill.
        /// </summary>
        public void ExecuteSkillAction_op(SkillExecutionInfo info)
        {
            NGameController.FindUnits_op(info.TargetIds, _targets);

            SkillDescription desc;
            switch (info.ActionType)
            {
                case SkillActionType.Spawn:
                    desc = SpawnSkillDesc;
                    _isSpawnActionBusy = false;
                    break;
                case SkillActionType.Active:
                    desc = ActiveSkillDesc;
                    _isActiveActionBusy = false;
                    HideActiveSkillActiveEffect();
                    break;
                case SkillActionType.Passive:
                    desc = PassiveSkillDescMap[info.SkillId];
                    _isPassiveActionBusy = false;
                    break;
                case SkillActionType.Default:
                    desc = DefaultSkillDescMap[info.SkillId];
                    break;
                default:
                    // Any other action type throws.
                    throw new ArgumentOutOfRangeException();
            }

            // Busy flags are already cleared, so a skill rejected here can be requested again.
            if (!SkillSystem.CanExecuteSkill(desc, info.ActionType, info.TriggerEventType))
            {
                return;
            }

            float attackSpeedMultiplier = 1;

            NUnitObject mainTarget = _targets.Count > 0 ? _targets[0] : null;
            switch (info.ActionType)
            {
                case SkillActionType.Spawn:
                    ShaderSystem.TryChangeShader(ShaderTypeFlag.SpawnSkill);
                    break;
                case SkillActionType.Active:
                    // Casting an active skill ends a retreat.
                    if (IsRetreat)
                    {
                        RemoveCrowdControl(CrowdControlType.Retreat);
                    }

                    // NOTICE:: 상대가 힐러인 경우, NTower 에서 처리되므로 로직 없음.

                    ShaderSystem.TryChangeShader(ShaderTypeFlag.ActiveSkill);
                    _usingActiveSkill = true;

                    // Without a received target, the active skill gathers targets around the cast
                    // position into _targets.
                    if (mainTarget == null)
                    {
                        var skillTarget = desc.TargetDescForTargeting;
                        if (skillTarget != null)
                        {
                            skillTarget.GetTargetsArray_op(this, info.Position, _targets, true);
                        }
                    }
                    break;
                case SkillActionType.Passive:
                    break;
                case SkillActionType.Default:
                    attackSpeedMultiplier = AttackSpeedMultiplier;
                    BuffSystem.StackDownWithStackDownType(BuffStackDownType.PerDefaultAttack);
                    break;
            }

            // While standing, the predicted actor position is blended back by how long the unit
            // has stood: after 0.1 s the ratio is 0.75, after 0.4 s or more it is 0 and the
            // reported actor position is used, since Vector3.Lerp clamps the ratio. The unit then
            // revises its move toward that position.
            if (MoveSystem != null)
            {
                // Correct Transform.Position
                if (MoveSystem.StateType == MoveStateType.Stay)
                {
                    float adjustRatio = (0.4f - MoveSystem.StateDuration) / 0.4f;
                    info.PredictedActorPosition = Vector3.Lerp(info.ActorPosition, info.PredictedActorPosition, adjustRatio);
                }
                
                MoveSystem.TryChangeState(MoveStateType.ReviseAction, null, info.PredictedActorPosition, 0, 0);
            }

            Vector3 direction = SkillSystem.GetDirection(desc, info.Position, mainTarget);

            TargetSideTypeFlag targetSideType;
            // Confusion swaps the effect side: an Ally skill targets enemies and anything else
            // targets allies.
            if (IsConfusedCrowdControl)
            {
                targetSideType = desc.TargetingSpecForSkillEffect.Side == TargetSideTypeFlag.Ally ? TargetSideTypeFlag.Enemy : TargetSideTypeFlag.Ally; 
            }
            else
            {
                targetSideType = desc.TargetingSpecForSkillEffect.Side;
            }

            UnitObjectTypeFlag targetObjecType = desc.TargetingSpecForSkillEffect.ObjectType;
            // A taunted unit restricts effects to the taunting unit's object type.
            if (IsTaunted && CurrentTarget != null)
            {
                targetObjecType = (UnitObjectTypeFlag)CurrentTarget.UnitObjectType;
            }


            var arg = new SkillSystem.Argument
            {
                Actor = this,
                Targets = new List<NUnitObject>(),
                Position = info.Position,
                Direction = direction,
                StatusDataOnBuffActionTime = null,
                BuffActionMultiplier = 1,
                AttackSpeedMultiplier = attackSpeedMultiplier,
                SkillActionType = info.ActionType,
                TargetSideTypeFlag = targetSideType,
                TargetObjectTypeFlag = targetObjecType
            };

            // Targets are copied out because _targets is a reused buffer.
            for (int index = 0; index < _targets.Count; index++)
            {
                arg.Targets.Add(_targets[index]);
            }
            SkillSystem.Execute(desc, arg, info.CoolTimeEndTick);

            // event
            onSkillExecuted.Call(this, desc);
        }

        #endregion Private

        #region Status Wrapper

        public virtual float GetStatusValue(StatusType type)
        {
            // Current value including buffs and debuffs, as held by StatusSystem.
            return StatusSystem.GetValue(type);
        }

        // 초월 버프 등 특수한 경우가 아니면 사용하지 않는 것을 권고함.
        public virtual float GetBaseStatusValue(StatusType type)
        {
            return StatusSystem.GetBaseValue(type);
        }

        // PlayScene.UpdateMasterUI()에서 사용
        public int GetActiveMana()
        {
            // The mana cost is floored, so 12.9 costs 12.
            return Mathf.FloorToInt(StatusSystem.GetValue(StatusType.Skill1_Mana));
        }

        /// <summary>
        /// Adds each referenced status times its factor: base 10 with Attack 50 × 0.2 gives 20; a
        /// null array returns base unchanged.
        /// </summary>
        public virtual float CalculateStatusDataWithStatusFactors(float baseValue, StatusData[] statusFactors)
        {
            if (statusFactors == null)
            {
                return baseValue;
            }

            foreach (var s in statusFactors)
            {
                baseValue += GetStatusValue(s.Type) * s.Value;
            }

            return baseValue;
        }

        /// <summary>
        /// Like the status-factor version, but each factor depends on the unit's level.
        /// </summary>
        public virtual float CalculateStatusDataWithStatusLevelFactors(float baseValue,
            StatusLevelData[] statusFactors)
        {
            if (statusFactors == null)
            {
                return baseValue;
            }

            foreach (var s in statusFactors)
            {
                baseValue += GetStatusValue(s.Type) * s.GetLevelValue(this.UnitLevel);
            }

            return baseValue;
        }

        #endregion Status Wrapper

        #region System Wrapper

        public virtual void CancelCurrentAction()
        {
            // Cancelling runs only when an action is in progress, on the scene coroutine runner.
            if (SkillSystem.InAction)
            {
                SceneBase.ReqStartCoroutine(SkillSystem.ProcessCancel());
            }
        }

        // 모든 BuffData에 BuffCategory.NotRemovable 을 체크함.
        public void RemoveAllBuffs(bool includeNotRemovable)
        {
            BuffSystem.RemoveAllBuffs(includeNotRemovable);
        }

        // 모든 BuffData에 BuffCategory.NotRemovable 을 체크함.
        public void RemoveAllDebuffs(bool includeNotRemovable)
        {
            BuffSystem.RemoveAllDebuffs(includeNotRemovable);
        }

        /// <summary>
        /// Clears removable debuffs and harmful crowd controls; RemoveAdvantages is the counterpart
        /// for buffs and helpful controls.
        /// </summary>
        public void RemoveDisdvantages()
        {
            RemoveAllDebuffs(false);
            CrowdControlSystem.RemoveDisadvantages();
        }

        public void RemoveAdvantages()
        {
            RemoveAllBuffs(false);
            CrowdControlSystem.RemoveAdvantages();
        }

        public void RemoveAllCrowdControls()
        {
            CrowdControlSystem.RemoveAll();
        }

        #endregion System Wrapper

        #region Actions

        /// <summary>
        /// Also stores the new facing as EndFoward so UpdateFoward does not turn it back.
        /// </summary>
        protected virtual void LookAt(Vector3 position)
        {
            Tf.LookAt(position);
            this.EndFoward = Tf.forward;
        }

        protected void LookAtTeamFowardDirection()
        {
            LookAt(Tf.position + TeamForward);
            this.EndFoward = Tf.forward;
        }

        public virtual void LookAtDirection(Vector3 direction)
        {
            LookAt(Tf.position + direction);
            this.EndFoward = Tf.forward;
        }

        /// <summary>
        /// Only sets the goal; UpdateFoward turns toward it over later frames.
        /// </summary>
        public virtual void LookAtFowardSmoothly(Vector3 foward)
        {
            this.EndFoward = foward;
        }

        /// <summary>
        /// Turns toward EndFoward at up to 360 degrees per second on the shortest side, chosen by
        /// the sign of the cross product's up component: with deltaTime 0.02 each call turns at
        /// most 7.2 degrees, and a smaller remaining angle is closed exactly.
        /// </summary>
        protected void UpdateFoward()
        {
            Vector3 cross = Vector3.Cross(EndFoward, Tf.forward);
            float dot = Vector3.Dot(cross, Vector3.up);
            float angle = dot < 0 ? Vector3.Angle(Tf.forward, EndFoward) : Vector3.Angle(Tf.forward, EndFoward) * -1;

            float rotateAngle = dot < 0 ? (360f * Time.deltaTime) : (360f * Time.deltaTime) * -1;
            if (Mathf.Abs(angle) < Mathf.Abs(rotateAngle))
                rotateAngle = angle;

            Tf.Rotate(Vector3.up, rotateAngle);
        }

        /// <summary>
        /// Teleports the transform; dead or despawned units refuse and return false.
        /// </summary>
        public virtual bool MoveTo(Vector3 destination)
        {
            if (IsDeadOrDespawned)
            {
                return false;
            }

            Position = destination;
            return true;
        }

        public virtual bool MoveTowards(Vector3 direction, float speed)
        {
            // Step length is speed times the fixed timestep: speed 3 at 0.02 s moves 0.06 units.
            float deltaDistance = speed * Time.fixedDeltaTime;
            Vector3 dest = Position + direction * deltaDistance;
            return MoveTo(dest);
        }

        #endregion Actions

        #region Animation

        /// <summary>
        /// The move animation is re-requested only when MoveSpeed changed beyond a near-equality
        /// check, unless forceSet is given.
        /// </summary>
        protected void SetAnimationMoveType(bool forceSet = false)
        {
            if (MoveSystem == null)
            {
                return;
            }

            // ex) 흑쥐 '약간 빠르게' 타입에 cc : 연통타입ofMove -> 바로연통타입ofMove. anim 을 셋할 필요 없음.
            float ma = MoveSpeed;
            if (forceSet || !UnityUtility.NearlyEqual(_prevMoveSpeed, ma))
            {
                SetAnimation(BasicStateType.Move, MoveSpeedMultiplier);
                _prevMoveSpeed = ma;
            }
        }

        /// <summary>
        /// Leaving the Retreat move state ends the Retreat control as well.
        /// </summary>
        public void OnMoveStateChanged(MoveStateType oldStateType, MoveStateType newStateType)
        {
            if (IsRetreat && oldStateType == MoveStateType.Retreat)
            {
                RemoveCrowdControl(CrowdControlType.Retreat);
            }
        }

        #endregion Animation

        #region Effect

        /// <summary>
        /// Empty names play nothing.
        /// </summary>
        protected void PlayHitSound(string hitSoundName)
        {
            if (!string.IsNullOrEmpty(hitSoundName))
            {
                ObvaTro.SoundManager.ReqPlayEffectGroup(hitSoundName); // hit sound
            }
        }

        /// <summary>
        /// Effects are skipped when the player's effect option is off or the name is empty.
        /// </summary>
        protected void ShowHitEffect(string hitEffectName, Vector3 hitPosition)
        {
            if (!NUserManager.optUseEffects.Value)
            {
                return;
            }

            if (!string.IsNullOrEmpty(hitEffectName))
            {
                EffectManager.ShowEffectAsync(hitEffectName, hitPosition, 0.5f);
            }
        }

        #endregion Effect

        #region Etc Function

        /// <summary>
        /// Shows a drain effect travelling from this unit to the actor over one second, waits
        /// drainHpDelaySeconds, then heals the actor; with effects disabled the heal is immediate.
        /// A missing or destroyed actor stops it at once.
        /// </summary>
        protected IEnumerator ProcessDrain(SkillSystem.Argument argSkillArg, int drainHpAmount, float drainHpDelaySeconds)
        {
            if (argSkillArg == null || argSkillArg.Actor == false)
            {
                yield break;
            }

            if (NUserManager.optUseEffects.Value)
            {
                Transform tf = null;
                yield return SceneBase.ReqStartCoroutine(NPoolManager.ProcessSpawnEffect("life_drain", (rhs) => { tf = rhs; }));
                var waypoints = UnityUtility.GetWaypoints(this, argSkillArg.Actor, 2f);
                tf.position = Tf.position + Vector3.up * 2;
                tf.DOPath(waypoints, 1f)
                    .SetEase(Ease.OutQuad)
                    .SetOptions(false)
                    .SetAutoKill()
                    .OnComplete(() =>
                    {
                        NPoolManager.DespawnEffect(tf);
                    })
                    .Play();
                yield return NGameController.ProcessWaitSeconds(drainHpDelaySeconds);
            }
            argSkillArg.Actor.UpdateHp((float)drainHpAmount, argSkillArg);
        }

        public void UpdateCurrentDefaultHitTarget(NUnitObject target)
        {
            CurrentDefaultHitTarget = target;
        }

        /// <summary>
        /// Returns the unit that applied Aiming while it is alive and targetable, else null so
        /// FindNewTarget falls through to normal picking.
        /// </summary>
        public NUnitObject GetAimingTarget()
        {
            CrowdControlData data = CrowdControlSystem.GetData(CrowdControlType.Aiming);
            if (data != null && data.Actor != null && !data.Actor.IsDeadOrDespawned && data.Actor.IsTargetable)
            {
                return data.Actor;
            }

            return null;
        }

        /// <summary>
        /// Same rule as GetAimingTarget, for Taunted.
        /// </summary>
        public NUnitObject GetTauntedTarget()
        {
            CrowdControlData data = CrowdControlSystem.GetData(CrowdControlType.Taunted);
            if (data != null && data.Actor != null && !data.Actor.IsDeadOrDespawned && data.Actor.IsTargetable)
            {
                return data.Actor;
            }

            return null;
        }

        /// <summary>
        /// MoveSystem is told only when the target actually changes.
        /// </summary>
        protected void UpdateCurrentTarget(bool force = false)
        {
            NUnitObject target = FindNewTarget(force);

            if (MoveSystem != null && CurrentTarget != target)
            {
                MoveSystem.OnTargetChanged(target);
            }

            CurrentTarget = target;
        }


        /// <summary>
        /// Disallow yields no target, Taunted and Aiming return their source unit when valid,
        /// Confused searches the unit's own side, and every other case searches the opposing side.
        /// </summary>
        private NUnitObject FindNewTarget(bool force)
        {
            CrowdControlState.Targeting targeting = CrowdControlSystem.State.TargetingType;

            if (targeting == CrowdControlState.Targeting.Disallow)
            {
                return null;
            }

            if (targeting == CrowdControlState.Targeting.Taunted)
            {
                NUnitObject t = GetTauntedTarget();

                if (t != null)
                {
                    return t;
                }
            }

            if (targeting == CrowdControlState.Targeting.Aiming)
            {
                NUnitObject t = GetAimingTarget();

                if (t != null)
                {
                    return t;
                }
            }

            if (targeting == CrowdControlState.Targeting.Confused)
            {
                return PickTarget(TeamSide, CurrentTarget, force);
            }

            TeamSide targetTeamSide = this.TeamSide == TeamSide.PlayerLeft ? TeamSide.EnemyRight : TeamSide.PlayerLeft;
            return PickTarget(targetTeamSide, CurrentTarget, force);
        }

        private NUnitObject PickTarget(TeamSide targetTeamSide, NUnitObject currentTarget, bool force)
        {
            UnitObjectTypeFlag attackableTypeFlag = _attackableTypeFlag;
            // When searching its own side the unit excludes its own id.
            NGameController.FindTargetableUnits_op(_targetableUnitList, targetTeamSide, attackableTypeFlag, targetTeamSide == this.TeamSide ? Id : -1);

            if (_targetableUnitList.Count == 0)
            {
                return null;
            }

            // _targetableUnitList 중 지정된 object type 과 가장 가까운 거리인 object 의 radius 값도 고려함
            NUnitObject nextTarget = _targetableUnitList.MinBy(c => UnityUtility.GetPredictedDistanceSqr(this, c));
            // The nearest candidate by predicted distance must be within SightRange plus its
            // radius; beyond that the result is null, even if the current target is still valid.
            float sightRange = GetStatusValue(StatusType.SightRange) + nextTarget.Radius;
            float dist = UnityUtility.GetPredictedDistance(this, nextTarget);

            #region 사거리 except
            // 시야에서 벗어났으면 예외 처리.
            if (dist > sightRange)
            {
                nextTarget = null;
            }
            #endregion 사거리 except

            // 즉시 강제로 타겟 재설정 하여도 첫 타겟팅에서 타겟을 찾지 못하는 경우가 있어서, change target distance 도 고려함.
            float newTargetChangeLimitDistance = GameRule.Data.ChangeTargetDistance + dist;
            // The current target is kept unless it is farther than the new one by more than
            // ChangeTargetDistance: new target at 4 and change distance 2 give a limit of 6, so a
            // current target at 5 stays and one at 7 is replaced.
            float limitDistSqr = newTargetChangeLimitDistance * newTargetChangeLimitDistance;

            // 강제, 현재 타겟이 공격가능이 아님, 타겟없음 상태, 기존 타겟이 (새로찾은타겟 + 타겟변경가능거리) 보다 멀리있음 -> 타겟변경.
            if (force
                || !HasAttackableCurrentTarget
                || nextTarget == null
                || UnityUtility.GetDistanceSqr(this, currentTarget) > limitDistSqr)
            {
                // Forced retargets, a lost or invalid current target, or no candidate take the new
                // result.
                return nextTarget;
            }

            // 기존 타겟이 (새로찾은타겟 + 타겟변경가능거리) 보다 멀리 있지 않음 -> 타겟유지.
            return currentTarget;
        }

        /// <summary>
        /// Adds a crowd control unless the unit is dead, unstoppable against an immune-type
        /// control, or already under a knock-back kind of control; any non-advantage control other
        /// than sleep also wakes a sleeping unit first.
        /// </summary>
        public virtual void AddCrowdControl(BehaviourDescCrowdControl desc, SkillSystem.Argument arg)
        {
            if (IsDeadOrDespawned)
            {
                return;
            }

            CrowdControlDescription crowDesc = desc.Desc;
            // 무적이나 불굴 상태일 때 면역되는 cc 는 추가되지 않음
            if (this.IsUnStoppableCrowdControl && CrowdControlState.Table[crowDesc.Type].IsImmune)
            {
                return;
            }
            
            // 넉백ccm이 상충되므로 처리
            if (CrowdControlSystem.IsKnockBackCategory(crowDesc.Type) && this.CrowdControlSystem.IsExistKnockBackCategory())
            {
                return;
            }

            CrowdControlState ccState = CrowdControlState.Table[crowDesc.Type];

            if (crowDesc.Type != CrowdControlType.Sleep && this.CrowdControlSystem.Exists(CrowdControlType.Sleep) && ccState.RemoveCategoryType != CrowdControlState.RemoveCategory.Advantage)
            {
                // sleeping 중 추가하려는 cc 가 강화 categorize type 이 아니면 기존의 sleep cc 삭제
                this.RemoveCrowdControl(CrowdControlType.Sleep);
            }


            // onAddCrowdControl fires only for controls that were actually passed on.
            CrowdControlSystem.Add(desc, arg);

            onAddCrowdControl.Call(this, desc);            
        }

        public void RemoveCrowdControl(CrowdControlType type)
        {
            CrowdControlSystem.Remove(type);
        }

        /// <summary>
        /// Builds a stun on the spot with the "Debuff_Stun" effect lasting one second longer than
        /// the stun, and adds it through AddCrowdControl so the usual immunity rules apply.
        /// </summary>
        protected void AddStunCrowdControlState(SkillSystem.Argument arg, float durationSeconds)
        {
            if (IsDeadOrDespawned)
            {
                return;
            }

            if (durationSeconds <= 0)
            {
                return;
            }

            var behaviourDescCrowdControl = new BehaviourDescCrowdControl();
            var crowDesc = new CrowdControlDescStun();
            crowDesc.DurationSeconds = durationSeconds;
            behaviourDescCrowdControl.Desc = crowDesc;
            behaviourDescCrowdControl.EffectDescriptions = new EffectDescription[]
            {
                new EffectDescription()
                {
                    Path = "Debuff_Stun",
                    ParentType = ParentType.Target,
                    BaseDirectionType = BaseDirectionType.Target,
                    BasePositionType = BasePositionType.Target,
                    Offset = new Vector3(0f, 0f, 0f),
                    ScaleType = ScaleType.Fixed,
                    Scale = 1f,
                    DurationSeconds = durationSeconds + 1f
                }
            };
            AddCrowdControl(behaviourDescCrowdControl, arg);
        }

        /// <summary>
        /// World x where a retreat ends, set in OnCrowdControlAdded.
        /// </summary>
        public float RetreatEndPositionX { get; private set; }

        /// <summary>
        /// Switches to model 1 and re-initializes the unit from the polymorph table entry.
        /// InitUnitOnce replaces the skill, buff, crowd-control and status systems and resets the
        /// ids, so OriginalUnitId is saved and put back.
        /// </summary>
        private void SetPloymorphed(CrowdControlDescription desc)
        {
            int modelInedx = 1;
            
            ModelChange(modelInedx);

            var polymorphCcDesc = desc as CrowdControlDescPolymorphed;
            if (polymorphCcDesc == null)
            {
                return;
            }

            Unit originalUnit = Unit.GetTableData(polymorphCcDesc.PolymorphUnitId);
            if (originalUnit == null)
            {
                return;
            }

            int originalUnitId = OriginalUnitId;
            InitUnitOnce(originalUnit, 0f);
            m_iOriginalUnitID = originalUnitId;

            StatusSystem.OnPolyMorphed(polymorphCcDesc.PolymorphUnitId);
            
            // Cooldowns are restarted for the new form's skills.
            InitDefaultCoolTime();
            InitPassiveCoolTime();
        }

        /// <summary>
        /// Waits until no active skill is being used, runs the polymorph's cancel behaviours one
        /// after another, then returns to model 0 and re-initializes from the original table entry.
        /// </summary>
        private IEnumerator UnsetPolymorphed(CrowdControlDescription desc)
        {
            // 액티브 스킬 시전 중에는 원래 유닛으로 복원시키지 않음. _usingActiveSkill 이 false 될 때 까지 wait
            while (_usingActiveSkill)
            {
                yield return null;
            }

            var polymorphCcDesc = desc as CrowdControlDescPolymorphed;
            if (polymorphCcDesc == null)
            {
                yield break;
            }

            var arg = new SkillSystem.Argument
            {
                Actor = this,
                Targets = new[] { this },
                Position = Tf.position,
                SkillActionType = SkillActionType.Active,
                PowerRate = 1.0f,
                RepeatedIndex = 0
            };

            if (polymorphCcDesc.BehaviourDescsOnCancel != null)
            {
                int i = 0;
                int iCount = polymorphCcDesc.BehaviourDescsOnCancel.Length;
                for (; i < iCount; ++i)
                {
                    BehaviourDescription cancelDesc = polymorphCcDesc.BehaviourDescsOnCancel[i];
                    if (cancelDesc == null)
                    {
                        continue;
                    }

                    ActionBehaviour cancelAction = cancelDesc.GetActionBehaviour();
                    if (cancelAction == null)
                    {
                        continue;
                    }

                    // Each cancel behaviour finishes before the next starts.
                    yield return SceneBase.ReqStartCoroutine(cancelAction.ProcessExecute(cancelDesc, arg));
                }
            }

            var modelInedx = 0;
            ModelChange(modelInedx);

            InitUnitOnce(Unit.GetTableData(OriginalUnitId), 0f);
            StatusSystem.OnPolyMorphReleased(OriginalUnitId);
            
            InitDefaultCoolTime();
            InitPassiveCoolTime();
        }

        /// <summary>
        /// Only the selected variant stays active.
        /// </summary>
        protected virtual void SetActiveModelInfo()
        {
            int count = ModelInfos.Count;
            for (int i = 0; i < count; i++)
            {
                ModelInfos[i].ModelObject.SetActive(i == SelectedModelIndex);
            }
        }

        /// <summary>
        /// DOTween scales the model toward the new total over ModelScaleChangeDuration seconds; the
        /// removal method subtracts the same amount.
        /// </summary>
        public void SetModelScaleOnAddBuff(float scale)
        {
            this._modelScale += scale;
            ModelInfos[SelectedModelIndex].ModelObject.transform.DOScale(Vector3.one * this._modelScale, ModelScaleChangeDuration);
        }
                        
        public void SetModelScaleOnRemoveBuff(float scale)
        {
            this._modelScale -= scale;
            ModelInfos[SelectedModelIndex].ModelObject.transform.DOScale(Vector3.one * this._modelScale, ModelScaleChangeDuration);
        }

        /// <summary>
        /// An index at or past the end of ModelInfos is ignored, so a unit without a second model
        /// stays on its current one when polymorphed.
        /// </summary>
        protected void ModelChange(int modelIndex)
        {
            if (modelIndex >= ModelInfos.Count)
            {
                return;
            }

            SelectedModelIndex = modelIndex;
            SetActiveModelInfo();
        }

        // NOTICE:: 며칠 전(2018년 1월 28일) CrowdController 로 CC 관련 모든 것이 통합되었음.
        //          하지만 그 작업은 Unit 단위의 작업이었고, AttackObject 에 Behavor == CrowdControl 인 경우는 아직 처리 안된 상황.
        //          이 method 가 사용되는 곳은 아직 확인을 못하여 일단 그대로 두고 살펴볼 예정.
        // NOTICE:: 함수는 외부에서 사용합니다.

        // CC : Crowd-control. 군중제어. 속박, 구속, 침묵 등을 의미
        public bool HasCc(CrowdControlType ccType)
        {
            return CrowdControlSystem.Exists(ccType);
        }

        public bool HasBuff(string buffName)
        {
            return BuffSystem.HasBuff(buffName);
        }

        public bool HasDebuff(string debuffName)
        {
            return BuffSystem.HasDebuff(debuffName);
        }

        /// <summary>
        /// Dead or despawned units ignore buffs; OnBuffAdded is passed per call and the buff goes
        /// into the Buff status category.
        /// </summary>
        public void AddBuff(BehaviourDescBuff desc, NUnitObject actor, SkillActionType actionType, int skillId)
        {
            if (IsDeadOrDespawned)
            {
                return;
            }

            BuffSystem.AddBuff(desc, actor, actionType, skillId, OnBuffAdded, StatusSystem.Category.Buff);
        }

        /// <summary>
        /// Same dead-unit guard as AddBuff.
        /// </summary>
        public void AddDebuff(BehaviourDescBuff desc, NUnitObject actor, SkillActionType actionType, int spellCardId)
        {
            if (IsDeadOrDespawned)
            {
                return;
            }

            BuffSystem.AddDebuff(desc, actor, actionType, spellCardId);
        }

        public void RemoveBuff(string buffName, bool includeNotRemovable = true)
        {
            BuffSystem.RemoveBuff(buffName, includeNotRemovable);
        }

        public void RemoveDebuff(string debuffName, bool includeNotRemovable = true)
        {
            BuffSystem.RemoveDebuff(debuffName, includeNotRemovable);
        }

        /// <summary>
        /// Only default-attack hits can be dodged here; BuffSystem decides whether a buff absorbs
        /// it.
        /// </summary>
        protected bool TryIgnoringDefaultAttack(HitDescription desc)
        {
            if (desc.HitCategory != HitCategory.DefaultAttack)
            {
                return false;
            }

            return BuffSystem.TryIgnoringDefaultAttack();
        }

        /// <summary>
        /// Only ignorable skill hits can be dodged here; BuffSystem decides.
        /// </summary>
        protected bool TryIgnoringSkill(HitDescription desc)
        {
            if (desc.HitCategory != HitCategory.IgnorableSkill)
            {
                return false;
            }

            return BuffSystem.TryIgnoringSkill();
        }

        #endregion Animation

        #region Effect

        /// <summary>
        /// Handles one hit by an attack object: dead or untargetable units ignore it, the object is
        /// told of the collision, default-attack or skill hits may be ignored by buffs, and then
        /// the object's collision behaviours run with a skill argument aimed at this unit.
        /// </summary>
        protected virtual IEnumerator ProcessCollisionInternal(Vector3 collisionPosition, NAttackObject attackObject)
        {
            if (this.State == BasicStateType.Dead) yield break;
            if (!this.IsTargetable) yield break;
            // Captured before attackObject.OnCollision runs, so the push direction uses the
            // object's position at impact.
            Vector3 attackObjectTfPos = attackObject.Tf.position;

            attackObject.OnCollision(collisionPosition, this);

            HitDescription hitDesc = attackObject.HitDesc;
            if (TryIgnoringDefaultAttack(hitDesc))
            {
                yield break;
            }

            if (TryIgnoringSkill(hitDesc))
            {
                yield break;
            }

            // SkillArgument 초기화.
            NUnitObject actor = attackObject.Actor;

            // The behaviour position is the object's own position or the contact point, as the
            // object is configured.
            Vector3 attackObjectPosition = attackObject.BasePositionTypeOnCollision == ColliderBasePositionType.ColliderBasePosition ?
                attackObject.Tf.position : collisionPosition;

            // Box-shaped attack objects push along x only; others along the full direction.
            Vector3 direction = attackObject is NAttackBox
                ? UnityUtility.GetDirectionX(attackObjectTfPos, this.Tf.position)
                : UnityUtility.GetDirection(attackObjectTfPos, this.Tf.position);

            var params_arg = new SkillSystem.Argument
            {
                Actor = actor,
                Targets = new[] { this },
                Position = attackObjectPosition,
                Direction = direction,
                StatusDataOnBuffActionTime = attackObject.StatusDataOnBuffActionTime,
                BuffActionMultiplier = attackObject.BuffActionMultiplier,
                SkillActionType = attackObject.ActionType,
                SpellCardId = attackObject.SpellCardId,
                TargetSideTypeFlag = attackObject.TargetSideTypeFlag,
                TargetObjectTypeFlag = attackObject.TargetObjectTypeFlag,
                PowerRate = attackObject.PowerRate,
                RepeatedIndex = 0
            };

            // The attacker remembers this unit as its latest default-attack victim.
            if (hitDesc.HitCategory == HitCategory.DefaultAttack)
            {
                actor.UpdateCurrentDefaultHitTarget(this);
            }

            PlayHitSound(hitDesc.HitSoundPath);
            ShowHitEffect(hitDesc.HitEffectPath, collisionPosition);
            

            if (attackObject.BehaviourDescsOnCollision != null)
            {
                foreach (var i in attackObject.BehaviourDescsOnCollision)
                {
                    SceneBase.ReqStartCoroutine(i.GetActionBehaviour().ProcessExecute(i, params_arg));
                }
            }
        }

        /// <summary>
        /// Default leaves damage unchanged; subclasses may override it.
        /// </summary>
        protected virtual float ApplyNewDamageBonus(float argOriginal)
        {
            return argOriginal;
        }

        /// <summary>
        /// Resolves one damage behaviour. Default attacks first notify both units' buffs and may
        /// fire the victim's DamageByDefaultAttack passive; these happen even when invincibility
        /// then blocks the damage.
        /// </summary>
        protected IEnumerator ProcessDamageInternal(BehaviourDescDamage damageDesc, Vector3 collisionPosition, SkillSystem.Argument arg)
        {
            if (damageDesc == null)
            {
                yield break;
            }

            if (State == BasicStateType.Dead)
            {
                yield break;
            }

            if (!IsTargetable)
            {
                yield break;
            }

            if (arg.SkillActionType == SkillActionType.Default)
            {
                // 공격자
                arg.Actor.BuffSystem.OnDefaultAttack_op(this/*피격자*/, false);
                // 피격자
                this.BuffSystem.OnDefaultAttack_op(arg.Actor/*공격자*/, true);

                TryExecutePassiveAction(TriggerEventType.DamageByDefaultAttack);
            }

            if (this.IsInvincibleCrowdControl)
            {
                yield break;
            }

            bool isCritical = false;
            // A forced-critical control decides crits when the description asks for it; otherwise
            // default attacks and crit-enabled skills roll the attacker's chance.
            if (damageDesc.CheckForceCriticalCrowdControlState)
            {
                isCritical = IsForceCriticalCrowdControl;
            }

            if (!isCritical)
            {
                if (arg.SkillActionType == SkillActionType.Default || damageDesc.UseCriticalChance)
                {
                    isCritical = arg.Actor.CheckCriticalHit();
                }
            }

            // Damage is scaled by PowerRate, then passed through ApplyNewDamageBonus; only a
            // positive result changes hp.
            float damage = damageDesc.CalculateDamage(arg.Actor, arg.SkillActionType, this, isCritical, arg.StatusDataOnBuffActionTime, arg.BuffActionMultiplier);
            damage *= arg.PowerRate;

            float resultDamage = ApplyNewDamageBonus(damage);
            if (resultDamage > 0)
            {
                UpdateHp(-resultDamage, arg);
                BuffSystem.StackDownWithStackDownType(BuffStackDownType.PerDamage);

                if (damageDesc.DrainHpPercentage > 0)
                {
                    // Drain is truncated: 57 damage at 0.1 gives 5 hp back to the attacker.
                    int drainAmount = (int)(resultDamage * damageDesc.DrainHpPercentage);
                    SceneBase.ReqStartCoroutine(ProcessDrain(arg, drainAmount, damageDesc.DrainHpDelaySeconds));
                }
            }

            // 수면 회복. hit 과 sound 보다 먼저 실행되서는 안됨
            if (IsSleeping)
            {
                RemoveCrowdControl(CrowdControlType.Sleep);
            }

            if (resultDamage > 0)
            {
                // The hit flash is shown only for damage that went through.
                SceneBase.ReqStartCoroutine(ProcessShowHitEffect());

            }
        }

        /// <summary>
        /// Switches to the Hit shader for 0.1 seconds of fixed updates.
        /// </summary>
        protected virtual IEnumerator ProcessShowHitEffect()
        {
            ShaderSystem.TryChangeShader(ShaderTypeFlag.Hit);

            yield return CoroutineUtility.WaitForSecondsOnFixedUpdate(0.1f);

            ShaderSystem.TryRemoveShader(ShaderTypeFlag.Hit);
        }

        /// <summary>
        /// Turns the skill argument into a source id, −1 without an actor, requests the change and
        /// records it in the damage meter.
        /// </summary>
        public void UpdateHp(float diffHp, SkillSystem.Argument argSkillArg = null)
        {
            int sourceId = -1;
            var skillActionType = SkillActionType.None;
            if (argSkillArg != null)
            {
                if (argSkillArg.Actor != null)
                {
                    sourceId = argSkillArg.Actor.Id;
                }

                skillActionType = argSkillArg.SkillActionType;
            }

            UpdateHp(diffHp, sourceId, skillActionType, -1);

            NDamageMeter.AddDamageMeter(argSkillArg, this, diffHp);

        }

        /// <summary>
        /// Does not touch Hp itself: the request goes out and OnSyncUpdateHp applies it. Dead units
        /// and zero changes send nothing.
        /// </summary>
        private void UpdateHp(float diffHp, int sourceId, SkillActionType actionType, int sourceSpellCardId)
        {
            if (IsDeadOrDespawned || diffHp == 0)
            {
                return;
            }

            // Once hp plus shield is 0 or less, no change is sent, so a unit already at 0 cannot
            // be healed back.
            var isOtherCharacterDead = Hp + ShieldHp <= 0;
            if (isOtherCharacterDead)
            {
                // 포스 죽은 사람이 Hp 체력 채우지 못하게 막음.
                return;
            }

            NPlayMessageReceiver.ReqSyncUpdateHp(Id, sourceId, sourceSpellCardId, diffHp);
        }

        /// <summary>
        /// Ratio of hp to max hp plus shield: Hp 50, MaxHp 100 and shield 25 give 0.4, which passes
        /// a 0.3–0.5 range.
        /// </summary>
        public bool CheckHpInRange(float minHp, float maxHp)
        {
            float hpRate = Hp / (GetStatusValue(StatusType.MaxHp) + this.ShieldHp);
            return minHp <= hpRate && hpRate <= maxHp;
        }

        #endregion Animation

        /// <summary>
        /// Plays the death animation and runs ProcessDead with waiting.
        /// </summary>
        public void StartDeadAnimation()
        {
            SetAnimation(BasicStateType.Dead);
            SceneBase.ReqStartCoroutine(ProcessDead(true));
        }

        /// <summary>
        /// Plays the table's death sound and voice when set, then fires a Dead passive if there is
        /// one and waits until that skill finishes.
        /// </summary>
        protected virtual IEnumerator ProcessDead(bool needWait)
        {
            // sound트리거는 NUnitObject들이 공통으로 처리하고, 소리는 유닛 테이블에 따로 적어준다(둘다 없는 녀석은 없으니안심)
            var deathSoundName = this.m_unitData?.DeathSound?.Trim();
            if (!string.IsNullOrEmpty(deathSoundName))
            {
                ObvaTro.SoundManager.ReqPlayEffectGroup(deathSoundName); // dead sound
            }

            var deathVoiceName = this.m_unitData?.DeathVoice?.Trim();
            if (!string.IsNullOrEmpty(deathVoiceName))
            {
                ObvaTro.SoundManager.ReqPlayEffectGroup(deathVoiceName); // dead sound
            }

            if (TryExecutePassiveAction(TriggerEventType.Dead))
            {
                _waitingDeadActionFinished = true;
                while (_waitingDeadActionFinished)
                {
                    yield return null;
                }
            }

            yield return null;
        }

        /// <summary>
        /// After an optional 2 second wait, turns off shadows, spawns a death effect at the center
        /// and, when the Dead shader applies, drives its slice amount from 0 to 1 over one second
        /// before removing shader and effect.
        /// </summary>
        protected IEnumerator ProcessSliceDeadEffect(bool needWait)
        {
            if (needWait)
            {
                yield return CoroutineUtility.WaitForSecondsOnFixedUpdate(2f);
            }
            foreach (var i in SkinnedMeshRendererList)
            {
                i.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            }

            Transform effectTf = null;
            yield return SceneBase.ReqStartCoroutine(NPoolManager.ProcessSpawnEffect("death_effect", (rhs) => { effectTf = rhs; }));
            effectTf.position = CenterTf.position;

            if (ShaderSystem.TryChangeShader(ShaderTypeFlag.Dead))
            {
                ActiveTimer despawnEffectTimer = new ActiveTimer(TimerUpdateType.Update);
                despawnEffectTimer.Start(1f);
                while (despawnEffectTimer.Active)
                {
                    // Progress is elapsed over duration: 0.25 s into the 1 s timer gives 0.25.
                    float progress = despawnEffectTimer.ElapsedTime / despawnEffectTimer.DurationTime;

                    foreach (var i in MaterialList)
                    {
                        i.SetFloat("_SliceAmount", progress);
                    }
                    yield return null;
                }
            }
            ShaderSystem.TryRemoveShader(ShaderTypeFlag.Dead);
            NPoolManager.DespawnEffect(effectTf);
        }

        /// <summary>
        /// After an optional 1 second wait, sinks the unit one unit down over one second by writing
        /// the transform.
        /// </summary>
        protected IEnumerator ProcessDisappearDeadEffect(bool needWait)
        {
            if (needWait)
            {
                yield return CoroutineUtility.WaitForSecondsOnFixedUpdate(1f);
            }

            var basePosition = Tf.position;
            var endPosition = Tf.position + Vector3.down * 1;

            ActiveTimer disappearTimer = new ActiveTimer(TimerUpdateType.Update);

            disappearTimer.Start(1f);
            while (disappearTimer.Active)
            {
                Position = Vector3.Lerp(basePosition, endPosition, disappearTimer.Progress);
                yield return null;
            }
        }

        #region State & Animation
        /// <summary>
        /// CriticalChance is compared with a roll in [0, 1), so 0.25 crits about one time in four,
        /// 0 never and 1 or more always.
        /// </summary>
        public virtual bool CheckCriticalHit()
        {
            if (GetStatusValue(StatusType.CriticalChance) > _criticalRandom.NextDouble())
                return true;

            return false;
        }

        /// <summary>
        /// Dead and Despawned always clear crowd controls and cancel the current action, even when
        /// the state change is then refused; leaving an end state needs forceSet.
        /// </summary>
        protected void SetState(BasicStateType state, bool forceSet = false)
        {
            if (state == BasicStateType.Dead || state == BasicStateType.Despawned)
            {
                this.RemoveAllCrowdControls();
                this.CancelCurrentAction();
            }

            if (!forceSet && this.IsDeadOrDespawned)
            {
                return;
            }

            this.State = state;
        }

        /// <summary>
        /// Resolves the state's clip name through the subclass and queues it.
        /// </summary>
        protected void SetAnimation(BasicStateType type, float speed = 1f, bool forcePlay = false)
        {
            this.SetAnimation(GetAnimationName(type), speed, forcePlay);
        }

        public void SetAnimation(string animationName, float speed = 1f, bool forcePlay = false)
        {
            if (string.IsNullOrEmpty(animationName))
            {
                return;
            }

            // Requests are ignored for dead or despawned units unless forced.
            if (IsDeadOrDespawned && !forcePlay)
            {
                return;
            }

            // While a crowd control shows its own animation, only a request for that same clip is
            // accepted.
            var cc = this.CrowdControlSystem.State.AnimationType;
            if (cc != CrowdControlState.Animation.None && cc.GetAnimationName() != animationName)
            {
                return;
            }

            _nextAnimation = new AnimationInfo { AnimationName = animationName, Speed = speed, ForcePlay = forcePlay };
        }

        /// <summary>
        /// None falls back to the state animation, Pause stops animation, Walk plays the move clip
        /// at the speed multiplier, and other types queue their own clip directly, bypassing
        /// SetAnimation's control filter.
        /// </summary>
        private void SetAnimationIfCcState(CrowdControlState.Animation animationType)
        {
            if (animationType == CrowdControlState.Animation.None)
            {
                SetAnimation(this.State);
            }
            else if (animationType == CrowdControlState.Animation.Pause)
            {
                StopAnimation();
            }
            else if (animationType == CrowdControlState.Animation.Walk)
            {
                if (MoveSystem != null)
                {
                    SetAnimation(BasicStateType.Move, MoveSpeedMultiplier);
                }
            }
            else
            {
                string animationName = animationType.GetAnimationName();

                if (animationName != null)
                {
                    _nextAnimation = new AnimationInfo { AnimationName = animationName, Speed = 1f, ForcePlay = false };
                }
            }
        }

        // Additive 상태에서 name 값으로 animation 을 얻어오기 위한 것
        protected abstract string GetAnimationName(BasicStateType type);

        #endregion State & Animation

        #region ActiveSkill UI

        /// <summary>
        /// Starts the active cooldown for the charge duration only once; IsStartActiveSkillCoolTime
        /// stays set afterwards, and a duration of 0 or less starts nothing.
        /// </summary>
        protected void StartActiveSkillCoolTime()
        {
            float activeSkillChargeDuration = ActiveSkillChargeDurationTime;
            if(activeSkillChargeDuration <= 0)
            {
                return;
            }

            if (!this.IsStartActiveSkillCoolTime)
            {
                this.IsStartActiveSkillCoolTime = true;
                SkillSystem.StartActionCoolTime(ActiveSkillDesc.Name, activeSkillChargeDuration);
            }
        }


        private Transform _activeSkillAvailableEffectTf;
        private Transform _activeSkillWarmUpEffectTf;

        /// <summary>
        /// Hides, returns to the pool and forgets the available-effect transform; calling it with
        /// none shown does nothing.
        /// </summary>
        public void HideActiveSkillActiveEffect()
        {
            if (_activeSkillAvailableEffectTf != null)
            {
                _activeSkillAvailableEffectTf.gameObject.SetActive(false);
                NPoolManager.DespawnEffect(_activeSkillAvailableEffectTf);
                _activeSkillAvailableEffectTf = null;
            }
        }

        #endregion ActiveSkill UI

        #region Selector

        private Transform _selectedIndicatorEffectTf;
        private Transform _tutorialGuideTargetFocusIndicatorEffectTf;

        /// <summary>
        /// Highlighting is a shader switch, undone by HideSelectedEffect.
        /// </summary>
        public virtual void ShowSelectedEffect()
        {
            ShaderSystem.TryChangeShader(ShaderTypeFlag.Targeted);
        }

        public virtual void HideSelectedEffect()
        {
            ShaderSystem.TryRemoveShader(ShaderTypeFlag.Targeted);
        }
        #endregion

        #region Gizmo

        /// <summary>
        /// Draws a ray along the forward axis at attack-range length, a sphere of the unit's radius
        /// at the predicted position, and the capsule's bounds as a wire box in local space.
        /// </summary>
        protected virtual void OnDrawGizmos()
        {
            if (IsDeadOrDespawned || Collider == null)
                return;

            // 시야 확인용
            Gizmos.color = IsAlly ? Color.blue : Color.red;
            Vector3 forward = Tf.TransformDirection(Vector3.forward);
            Gizmos.DrawRay(Tf.position, forward * GetStatusValue(StatusType.AttackRange));
            Gizmos.DrawSphere(PredictedPosition, Radius);

            // 모양 확인용
            Gizmos.color = Color.grey;
            Gizmos.matrix = this.Tf.localToWorldMatrix;

            CapsuleCollider cc = this.Collider as CapsuleCollider;
            if (cc != null)
            {
                Gizmos.DrawWireCube(cc.center, new Vector3(cc.radius * 2.0f, cc.height, cc.radius * 2.0f));
            }
        }

        #endregion Gizmo

        /// <summary>
        /// Listeners receive hp and shield as they are now, after any change.
        /// </summary>
        protected virtual void OnHpChanged(float argMaxHp, float argDiff)
        {
            onMyHpChanged.Call(argMaxHp, this.Hp, this.ShieldHp);
            onHpChanged.Call(this, argMaxHp, argDiff);
        }


        #region Observer

        /// <summary>
        /// ColliderRadius holds twice the radius passed to InitCollider, so it is a diameter.
        /// </summary>
        public float ColliderRadius { get; protected set; }
        public Vector3 ColliderCenter { get; protected set; }

        #endregion Observer

        #region Data

        /// <summary>
        /// Queued animation request: clip name, playback speed and whether it may play on a dead
        /// unit.
        /// </summary>
        protected class AnimationInfo
        {
            public string AnimationName;
            public float Speed;
            public bool ForcePlay;
        }

        public Unit unitData
        {
            get
            {
                return m_unitData;
            }
        }

        public Vector3 spawnPosition
        {
            get
            {
                return m_posSpawn;
            }
        }

        public virtual bool isBox
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// True within sqrt(0.1), about 0.32 units, of the spawn position.
        /// </summary>
        public bool isInSpawnArea
        {
            get
            {
                var sqr = UnityUtility.GetDistanceSqr(m_posSpawn, this.Position);
                return sqr < 0.1f;
            }
        }

        /// <summary>
        /// A null unit clears the data but keeps the previous ids.
        /// </summary>
        public void SetUnitData(Unit argUnitData)
        {
            m_unitData = argUnitData;

            if (argUnitData != null)
            {
                m_iUnitID = argUnitData.Id;
                m_iOriginalUnitID = argUnitData.Id;
            }
        }

        /// <summary>
        /// Assigns id and side, treats PlayerLeft as ally, runs Initialize and allows attacking;
        /// InitUnitOnce must already have run for textures, scale and level to take effect.
        /// </summary>
        public virtual void Init(int argID, int argLayer, TeamSide argTeam, int argUnitLevel)
        {
            this.Id = argID;
            this.TeamSide = argTeam;
            this.Initialize(argLayer, argTeam == TeamSide.PlayerLeft, argUnitLevel);
            this.CanAttack = true;
        }

        protected void ApplyLayer()
        {
            ObvaTro.TransformExtension.SetLayerRecursively(Tf, m_iLayer);
        }

        // Unit Create 하고 initInfo 하라는 의도이므로 수정함.
        protected void Initialize(int argLayer, bool argIsAlly, int argUnitLevel)
        {
            // Ally-ness must be set before ApplyTexture, which picks the team texture from it.
            m_iLayer = argLayer;
            IsAlly = argIsAlly;
            UnitLevel = argUnitLevel;

            // Texture and scale use data from InitUnitOnce, and ApplyUnitLevel skips the status
            // update when StatusSystem is missing.
            this.ApplyLayer();
            this.ApplyTexture();
            this.ApplyScale();
            this.ApplyUnitLevel();

            InitMoveSystem();
            InitModelView();

            // The unit ends parked and inactive until OnSpawn.
            State = BasicStateType.Despawned;
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Loads everything tied to a table entry: size, collider, weight, flags, models, skills
        /// and fresh skill, buff, crowd-control and status systems. SetPloymorphed and
        /// UnsetPolymorphed call it again, which replaces those systems.
        /// </summary>
        public virtual void InitUnitOnce(Unit argUnitData, float argModelOffsetY)
        {
            SetUnitData(argUnitData);

            if (argUnitData == null)
            {
                return;
            }

            m_eObjectType = argUnitData.UnitObjectType;
            m_eRaceType = argUnitData.UnitRaceType;
            m_fBaseRadius = argUnitData.Radius;
            m_fBaseHeight = argUnitData.Height;
            m_fModelOffsetY = argModelOffsetY;

            InitCollider(m_fBaseHeight, m_fBaseRadius, m_fModelOffsetY);

            m_fScale = argUnitData.Scale;
            m_fWeight = argUnitData.Weight;

            IsIgnoreWayColliderUnit = argUnitData.IsIgnoreWayCollider;

            // Each flag is rebuilt from None, so a re-initialization does not keep bits from the
            // previous form.
            _attackableTypeFlag = UnitObjectTypeFlag.None;
            if (argUnitData.AttackableTypes != null)
            {
                for (int index = 0, count = argUnitData.AttackableTypes.Length; index < count; index++)
                {
                    _attackableTypeFlag |= argUnitData.AttackableTypes[index];
                }
            }

            _unitFunctionTypeFlag = UnitFunctionTypeFlag.None;
            if (argUnitData.FunctionTypes != null)
            {
                for (int index = 0, count = argUnitData.FunctionTypes.Length; index < count; index++)
                {
                    _unitFunctionTypeFlag |= argUnitData.FunctionTypes[index];
                }
            }

            _unitCounterTypeFlag = UnitCounterTypeFlag.None;
            if (argUnitData.CounterTypes != null)
            {
                for (int index = 0, count = argUnitData.CounterTypes.Length; index < count; index++)
                {
                    _unitCounterTypeFlag |= argUnitData.CounterTypes[index];
                }
            }
            
            // Models load before skills, so ShaderSystem and ModelInfos exist when systems built
            // below use the unit.
            InitModelSystem();

            _unitSkillDesc = SkillDescriptionHelper.LoadUnitSkillDescMap(argUnitData.Id, false);
            CacheExistPassiveSkillDescMap();

            // The systems get this unit's handlers as callbacks; AddBuff passes OnBuffAdded on
            // each call.
            SkillSystem = new SkillSystem(this, OnSkillActionStarted, OnSkillActionFinished, OnSkillActionCanceled);
            BuffSystem = new BuffSystem(this, OnDebuffAdded, OnBuffRemoved, OnDebuffRemoved);
            CrowdControlSystem = new CrowdControlSystem(this, OnCrowdControlAdded, OnCrowdControlUpdated, OnCrowdControlRemoved);

            StatusSystem = new StatusSystem(argUnitData, OnStatusChanged);
        }

        /// <summary>
        /// An unchanged scale returns early without touching the transform.
        /// </summary>
        public void SetScale(float argScale)
        {
            if (m_fScale == argScale)
            {
                return;
            }

            m_fScale = argScale;

            this.ApplyScale();
        }

        /// <summary>
        /// Base radius 0.5 at scale 2 gives 1; base height 2 at scale 2 with offset 0.3 gives 4.3.
        /// The transform is scaled uniformly.
        /// </summary>
        private void ApplyScale()
        {
            m_fScaledRadius = m_fBaseRadius * m_fScale;
            m_fScaledHeight = m_fBaseHeight * m_fScale + m_fModelOffsetY;

            Tf.localScale = Vector3.one * m_fScale;
        }

        #endregion Data

        #region Level

        /// <summary>
        /// An unchanged level returns early, so no level event fires.
        /// </summary>
        public void SetUnitLevel(int argLevel)
        {
            if (argLevel == UnitLevel)
            {
                return;
            }

            UnitLevel = argLevel;

            ApplyUnitLevel();
        }

        private void ApplyUnitLevel()
        {
            if (this.StatusSystem != null)
            {
                this.StatusSystem.OnChangedLevel(this.UnitLevel);
            }

            onLevelChanged.Call(this);
        }

        #endregion Level
        #region Init

        /// <summary>
        /// Writes true or false for every trigger type whenever a passive map exists; with no
        /// passive map the cache stays empty.
        /// </summary>
        private void CacheExistPassiveSkillDescMap()
        {
            this._existPassiveSkillDescMapByTriggerEvent.Clear();

            if (PassiveSkillDescMap != null)
            {
                var triggerEventTypes = TriggerEventTypeExtentions.NumericValues;
                var lengthOfTriggerEventTypes = triggerEventTypes.Length;
                var descriptions = this.PassiveSkillDescMap.Values;
                for (var i = 0; i < lengthOfTriggerEventTypes; i++)
                {
                    var triggerEventType = (TriggerEventType)triggerEventTypes[i];
                    var description = descriptions.FirstOrDefault(s => s.SkillTrigger.TriggerEventType == triggerEventType);
                    this._existPassiveSkillDescMapByTriggerEvent[triggerEventType] = description != null;
                }
            }
        }

        /// <summary>
        /// Sizes the capsule from height, radius and offset: height 2, radius 0.5, offset 0 give
        /// center y 0.75 and height 2.5. Without a CapsuleCollider it logs an error and leaves the
        /// collider unset.
        /// </summary>
        protected virtual void InitCollider(float argHeight, float argRadius, float argModelOffsetPosY)
        {
            CapsuleCollider capsule_collider = GetComponent<CapsuleCollider>();

            if (capsule_collider == null)
            {
                DebugEmpty.LogErrorFormat("NUnitObject({0}).InitCollider() is failed - not exist CapsuleCollider.", gameObject.name);
                return;
            }

            capsule_collider.center = Vector3.up * ((argHeight - argRadius + argModelOffsetPosY) * 0.5f);
            capsule_collider.height = (argHeight + argRadius + argModelOffsetPosY);
            capsule_collider.radius = argRadius;

            m_collider = capsule_collider;
            m_collider.isTrigger = false;
            m_collider.enabled = false;

            ColliderRadius = argRadius * 2;
            ColliderCenter = capsule_collider.center;
        }

        /// <summary>
        /// Collects model variants, materials and skinned renderers from the bake info, adds
        /// animation clips once per bake info, and builds ShaderSystem over the materials.
        /// </summary>
        private void InitModelSystem()
        {
            m_bakeInfo = GetComponent<UnitObjectBakeInfo>();
            this.m_Transform = this.GetComponent<Transform>();

            MaterialList.Clear();
            SkinnedMeshRendererList.Clear();

            if (m_bakeInfo != null)
            {
                ModelInfos = m_bakeInfo.ModelInfos;

                for (var i = 0; i < ModelInfos.Count; ++i)
                {
                    if (ModelInfos[i] == null)
                    {
                        continue;
                    }
                    GameObject modelObject = ModelInfos[i].ModelObject;
                    if (modelObject == null)
                    {
                        continue;
                    }
                    // The list overload refills SkinnedMeshRendererList for each model, while
                    // MaterialList keeps accumulating across all models.
                    modelObject.GetComponentsInChildren<SkinnedMeshRenderer>(SkinnedMeshRendererList);
                    foreach (var smr in SkinnedMeshRendererList)
                    {
                        if (smr == null)
                            continue;
                        var meshRendererMaterials = smr.materials;
                        if (meshRendererMaterials != null)
                            MaterialList.AddRange(meshRendererMaterials);
                    }


                    // Clips are added only the first time this bake info is processed; the flag is
                    // set after the loop.
                    if (!m_bakeInfo.IsInitAnimation)
                    {
                        Animation animationComponent = modelObject.GetComponent<Animation>();
                        if (animationComponent != null)
                        {
                            foreach (AnimationClip clip in ModelInfos[i].AnimationClips)
                            {
                                if (clip == null)
                                {
                                    continue;
                                }

                                if (animationComponent)
                                {
                                    animationComponent.AddClip(clip, clip.name);
                                }
                            }
                        }
                    }
                }

                m_bakeInfo.IsInitAnimation = true;
            }


            // A new ShaderSystem is built on each call over the current material list.
            ShaderSystem = new ShaderSystem();
            ShaderSystem.Init(this.MaterialList);
        }

        private void ApplyTexture()
        {
            if (m_bakeInfo == null)
            {
                return;
            }

            // Textures are swapped only when both team textures exist; each material's main
            // texture gets the one matching IsAlly.
            if (m_bakeInfo.AllyTexture && m_bakeInfo.EnemyTexture)
            {
                Texture texture = IsAlly ? m_bakeInfo.AllyTexture : m_bakeInfo.EnemyTexture;
                foreach (Material materiral in MaterialList)
                {
                    if (materiral == null)
                    {
                        continue;
                    }

                    materiral.SetTexture("_MainTex", texture);
                }
            }
        }

        /// <summary>
        /// Reads the global option value and applies it as a status buff.
        /// </summary>
        protected void ApplyStatOptionToStatus(STAT_OPTION argOption, StatusType argStatus, bool argIsRate)
        {
            ApplyStatOptionToStatus(argOption, NOptionStat.GetOption(argOption), argStatus, argIsRate);
        }

        /// <summary>
        /// Uses the per-unit option for the original unit id; with none, nothing is applied.
        /// </summary>
        protected void ApplyUnitStatOptionToStatus(STAT_OPTION argOption, StatusType argStatus, bool argIsRate)
        {
            NUnitOptionStat unitOption = NOptionStat.GetUnitOption(this.OriginalUnitId, false);

            if (unitOption == null)
            {
                return;
            }

            ApplyStatOptionToStatus(argOption, unitOption.GetOption(argOption), argStatus, argIsRate);
        }

        /// <summary>
        /// The option is registered as a buff named after the option, so a second application under
        /// the same name goes to the same entry.
        /// </summary>
        protected void ApplyStatOptionToStatus(STAT_OPTION argOption, float argValue, StatusType argStatus, bool argIsRate)
        {
            this.StatusSystem.OnBuffAdded(argOption.GetName(),
                new StatusData[] { StatusData.Create(argStatus, argValue, argIsRate) });
        }

        #endregion Init
    }
}
