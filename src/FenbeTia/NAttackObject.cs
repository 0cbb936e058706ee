/*
 * Runs an attack object that flies, or stays in place, as a Unity component and applies hits to
 * the units it touches. Init starts the ProcessInit coroutine. It copies an Argument into fields,
 * computes the tick at which the object expires and picks a move mode, with an optional waypoint
 * arc. It then waits for the spawn effect, calls the subclass hook InitInternal and only then sets
 * Initialized. FixedUpdate then steers and moves the object each physics step and tests contact,
 * and OnCollision counts the hits, chains to the next target or destroys the object. Destroy marks
 * the object destroyed by zeroing the tick count, and ProcessDestroy cleans up and ends with the
 * OnDestroyed callback; OnEnable clears per-use state so the component can be enabled again.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ObvaTro;

namespace FenbeTia
{
	/// <summary>
	/// Subclasses supply InitInternal. Until ProcessInit has finished, FixedUpdate does nothing.
	/// </summary>
	public abstract class NAttackObject : MonoBehaviour
	{
		/// <summary>
		/// When true, CollisionCheck tests only the units in Targets instead of scanning team unit
		/// lists. ProcessInit overwrites it from the Argument.
		/// </summary>
		public bool UseDeterminedTargets = false;

		/// <summary>
		/// Passed unchanged into each SkillSystem.Argument built for the destroy behaviours.
		/// </summary>
		public float? StatusDataOnBuffActionTime = null;
		public int BuffActionMultiplier = 1;

		/// <summary>
		/// Chooses which team lists CollisionCheck scans; IsValidTarget checks units against
		/// TargetObjectTypeFlag.
		/// </summary>
		public TargetSideTypeFlag TargetSideTypeFlag;
		public UnitObjectTypeFlag TargetObjectTypeFlag;

		protected NAttackObject()
		{
		}

		/// <summary>
		/// Cleared in OnEnable and during each ProcessColliderDisableForDelayTime wait; set true
		/// only at the end of ProcessInit and after such a wait.
		/// </summary>
		public bool IsColliderReady
		{
			get; private set;
		}
		public int Id
		{
			get; protected set;
		}
		/// <summary>
		/// Gates FixedUpdate. It also makes ProcessDestroy wait one frame when the object is
		/// destroyed before init completes, unless the destroy is forced.
		/// </summary>
		protected bool Initialized;

		public NUnitObject Actor
		{
			get; protected set;
		}

		
		/// <summary>
		/// Set from Argument.OnDestroyed and called unconditionally as the last step of
		/// ProcessDestroy, so each Init should supply it.
		/// </summary>
		protected System.Action<NAttackObject> OnDestroyed;

		/// <summary>
		/// Holds the preset targets in determined mode and the chain order for Chain objects. With
		/// determined mode off it stays empty, so a Chain object has nowhere to jump and is
		/// destroyed on its first hit.
		/// </summary>
		public List<NUnitObject> Targets
		{
			get;protected set;
		}
		public SkillActionType ActionType
		{
			get; protected set;
		}
		public int SpellCardId
		{
			get; protected set;
		}

		public HitDescription HitDesc
		{
			get; protected set;
		}

		public BehaviourDescription[] BehaviourDescsOnCollision
		{
			get; protected set;
		}

		public BehaviourDescription[] BehaviourDescsOnDestroyed
		{
			get; protected set;
		}

		public ColliderBasePositionType BasePositionTypeOnCollision
		{
			get; protected set;
		}

		public ColliderBasePositionType BasePositionTypeOnDestroyed
		{
			get; protected set;
		}
		

		protected AttackObjectType AttackObjectType;
		/// <summary>
		/// 0 means hits never destroy a non-chain object and never cap a chain. A value N destroys
		/// the object, or ends the chain, once N units are recorded.
		/// </summary>
		protected int DestroyAfterNTimesCollision;
		protected float CollisionDelayTime;
		/// <summary>
		/// UnitOnly ignores ground and map hits. DestroyOnMap is destroyed on any ground or map
		/// hit. MapOnly is destroyed there only when DestroyAfterNTimesCollision &gt; 0, and its
		/// destroy position is flattened to y = 0.
		/// </summary>
		public CollisionTargetType CollisionTargetType;

		private float _powerRate = 1f;
        /// <summary>
        /// Falls linearly with each unit hit after the first. Example: ChainPowerRate 0.8 with
        /// three units recorded gives 1 + (-0.2 × 2) = 0.6; with one unit it is 1.
        /// </summary>
        public float PowerRate
        {
            get
            {
                return 1f + ((_powerRate - 1f) * (_collisionUnitObjects.Count - 1));
            }
        }

		public Transform Tf
		{
			get;protected set;
		}

		public Collider Collider
		{
			get; private set;
		}

		/// <summary>
		/// Origin for the travelled-distance check in Position mode and for the closed-form curve
		/// path.
		/// </summary>
		private Vector3 _spawnPosition;

		private BaseMoveType _moveType;
		private float _moveSpeed;
		private float _moveBaseOffsetY;

		private NUnitObject _moveTarget;
		private Vector3 _moveDirection;
		/// <summary>
		/// Kept squared so FixedUpdate can compare it with SqrMagnitude without a square root.
		/// </summary>
		private float _moveSqrDistance;
		private Vector3 _moveDestination;

		/// <summary>
		/// Contact radius used by Attack and by the ground test in CollisionCheck.
		/// </summary>
		protected float _radius;

		/// <summary>
		/// Absolute game-control tick at which FixedUpdate destroys the object. The value 0 doubles
		/// as the destroyed marker read by IsDestroyed.
		/// </summary>
		private int _destroyTickCount;
		private bool _isPaused;

		private string _effectPathOnDespawn;

		protected Vector3 AttackDirection;
		protected float HalfAttackAngle;

		/// <summary>
		/// Units already hit. IsValidTarget rejects them, PowerRate and the hit limits count them,
		/// and chain retargeting skips them.
		/// </summary>
		private readonly List<NUnitObject> _collisionUnitObjects = new List<NUnitObject>();
		private readonly List<NUnitObject> _targets = new List<NUnitObject>();

		private AudioObject _audioObjectOnSpawned;

		private string _soundNameOnDestroyed;

		/// <summary>
		/// Points of an arc that FixedUpdate steers through before normal steering. The arc takes
		/// _waypointDurationSeconds, and _waypointMoveTimeSeconds accumulates fixed steps.
		/// </summary>
		private Vector3[] _waypoints;
		private float _waypointDurationSeconds;
		private float _waypointMoveTimeSeconds;

		/// <summary>
		/// The collider stays disabled from the start; the object needs a Collider component, since
		/// it is dereferenced right away.
		/// </summary>
		private void Awake()
		{
			Tf = transform;
			this.Collider = GetComponent<Collider>();
			this.Collider.enabled = false;

			Initialized = false;
        }

		/// <summary>
		/// Resets per-use state. Because _destroyTickCount becomes 0, IsDestroyed is true and any
		/// Destroy call is ignored until ProcessInit sets a real tick.
		/// </summary>
		private void OnEnable()
		{
			this.IsColliderReady = false;
			Initialized = false;
			_isPaused = false;
			_destroyTickCount = 0;
			
			_soundNameOnDestroyed = null;

			Actor = null;

			if (Targets == null)
			{
				Targets = new List<NUnitObject>();
			}
			Targets.Clear();

			HitDesc = null;
			BehaviourDescsOnCollision = null;
			BehaviourDescsOnDestroyed = null;
		}

        /// <summary>
        /// Returns at once; initialization continues over later frames while the spawn effect
        /// loads.
        /// </summary>
        public void Init(Argument arg)
        {
            StartCoroutine(ProcessInit(arg));
		}

        /// <summary>
        /// Makes the lifetime long enough for every delayed hit. Example: DurationSeconds 2 with 5
        /// hits × 0.6 s delay gives max(2, 3) = 3 s.
        /// </summary>
        public static float GetAdjustedDuration(AttackObjectDescription desc) 
		{
			return Mathf.Max(desc.DurationSeconds, desc.DestroyAfterNTimesCollision * desc.CollisionDelayTime);
        }

		public class Argument
		{
			public int Id;

			public AttackObjectDescription Desc;
			public HitDescription HitDesc;
			public BehaviourDescription[] BehaviourDescsOnCollision;
			public BehaviourDescription[] BehaviourDescsOnDestroyed;
			public ColliderBasePositionType BasePositionTypeOnCollision;
			public ColliderBasePositionType BasePositionTypeOnDestroyed;

			public NUnitObject Actor;
			public SkillActionType ActionType;
			public int SpellCardId;
			public IList<NUnitObject> Targets;

			public bool UseDeterminedTargets;

			public Vector3 Direction;
			public Vector3 SpawnPosition;

			/// <summary>
			/// Destination in Position mode, and the arc end for Direction and Position modes when
			/// WaypointHeightMax &gt; 0.
			/// </summary>
			public Vector3 EndPosition;

            public float? StatusDataOnBuffActionTime = null;
			public int BuffActionMultiplier;
			public System.Action<NAttackObject> OnDestroyed;

			public TargetSideTypeFlag TargetSideTypeFlag;
			public UnitObjectTypeFlag TargetObjectTypeFlag;

			/// <summary>
			/// The unit followed in Target mode and aimed at in Curve mode.
			/// </summary>
			public NUnitObject curTarget;
		}

		private IEnumerator ProcessInit(Argument arg)
        {
			Id = arg.Id;

			var attackObjectDesc = arg.Desc;

			float duration = GetAdjustedDuration(attackObjectDesc);

			// Must be set before the failure paths below, so that their Destroy calls are not
			// ignored by the IsDestroyed check.
			_destroyTickCount = NGameController.GetGameControlTick(duration);

			OnDestroyed = arg.OnDestroyed;

			this._spawnPosition = arg.SpawnPosition;

			transform.position = arg.SpawnPosition;
			// A zero direction leaves the current rotation untouched.
			if (arg.Direction != Vector3.zero)
			{
				transform.forward = arg.Direction;
			}

			HitDesc = arg.HitDesc;
			BehaviourDescsOnCollision = arg.BehaviourDescsOnCollision;
			BehaviourDescsOnDestroyed = arg.BehaviourDescsOnDestroyed;
			BasePositionTypeOnCollision = arg.BasePositionTypeOnCollision;
			BasePositionTypeOnDestroyed = arg.BasePositionTypeOnDestroyed;
			
			Actor = arg.Actor;
			ActionType = arg.ActionType;
			SpellCardId = arg.SpellCardId;
		
			Targets.Clear();
			if (arg.UseDeterminedTargets)
			{
				if((arg.Targets != null) && (arg.Targets.Count > 0))
				{
					Targets.AddRange(arg.Targets);
				}
			}
			UseDeterminedTargets = arg.UseDeterminedTargets;

			StatusDataOnBuffActionTime = arg.StatusDataOnBuffActionTime;
			BuffActionMultiplier = arg.BuffActionMultiplier;
			TargetSideTypeFlag = arg.TargetSideTypeFlag;
			TargetObjectTypeFlag = arg.TargetObjectTypeFlag;

			AttackObjectType = attackObjectDesc.AttackObjectType;
			DestroyAfterNTimesCollision = attackObjectDesc.DestroyAfterNTimesCollision;
			CollisionDelayTime = attackObjectDesc.CollisionDelayTime;
			CollisionTargetType = attackObjectDesc.CollisionTargetType;

			_moveType = attackObjectDesc.BaseMoveType;
			_moveSpeed = attackObjectDesc.MoveSpeed;

			// A ChainPowerRate within float.Epsilon of zero counts as 1, so PowerRate stays 1.
			_powerRate = System.Math.Abs(attackObjectDesc.ChainPowerRate) < float.Epsilon ? 1f : attackObjectDesc.ChainPowerRate;

			_collisionUnitObjects.Clear();

			switch (_moveType)
			{
				case BaseMoveType.Target:
					_moveTarget = arg.curTarget;

					if (_moveTarget == null)
					{
						DebugEmpty.LogErrorFormat("ProcessInit() Move Target is empty. MoveType={0}", _moveType);
						Destroy(null, true);
						yield break;
					}

					// An untargetable target turns the shot into a Position shot along the actor's
					// forward axis. It flies for AttackObjectDestroyDistance and is then
					// destroyed.
					if (_moveTarget.IsTargetable == true)
					{
						_moveDirection = (_moveTarget.Position - arg.SpawnPosition).normalized;
						// Aims at 70% of the target's height above its position. The same offset
						// is used when steering and in the overshoot test.
						_moveBaseOffsetY = _moveTarget.Height * 0.7f;
					}
					else
					{
						_moveType = BaseMoveType.Position;
						_moveDirection = Actor.Forward;
						_moveSqrDistance = GameRule.Data.SqrAttackObjectDestroyDistance;
						_moveBaseOffsetY = _moveTarget.Height * 0.7f;
						_moveDestination = _spawnPosition + _moveDirection * GameRule.Data.AttackObjectDestroyDistance;
						break;
					}

					break;

				case BaseMoveType.Position:
					_moveDirection = (arg.EndPosition - arg.SpawnPosition).normalized;
					_moveSqrDistance = Vector3.SqrMagnitude(arg.SpawnPosition - arg.EndPosition);
					_moveBaseOffsetY = _spawnPosition.y;
					_moveDestination = arg.EndPosition;
					break;

				case BaseMoveType.Direction:
					_moveDirection = arg.Direction;
					_moveBaseOffsetY = _spawnPosition.y;
					break;

				case BaseMoveType.Curve:
					// The arc height is WaypointHeightMax when positive and otherwise falls back
					// to the move speed.
					InitMoveCurve(arg.curTarget, attackObjectDesc.WaypointHeightMax > 0f ? attackObjectDesc.WaypointHeightMax : _moveSpeed);
					break;
			}

			// Any non-curve mode with WaypointHeightMax > 0 first flies a waypoint arc. A Stop
			// object with WaypointHeightMax > 0 reaches the error branch and is destroyed.
			if (_moveType != BaseMoveType.Curve && attackObjectDesc.WaypointHeightMax > 0f)
			{
				Vector3? destinationPos = null;
				if (_moveType == BaseMoveType.Target)
				{
					if (_moveTarget && _moveTarget.IsTargetable == true)
					{
						destinationPos = _moveTarget.Position + (Vector3.up * _moveBaseOffsetY);
					}
				}
				else if(_moveType == BaseMoveType.Direction || _moveType == BaseMoveType.Position)
				{
					destinationPos = arg.EndPosition;
				}
				else
				{
					DebugEmpty.LogErrorFormat("ProcessInit() Invalid Waypont. MoveType={0}", _moveType);
					Destroy(null, true);
					yield break;
				}

				if (destinationPos != null)
				{
					var startPos = _spawnPosition;
					var distance = UnityUtility.GetDistance(startPos, destinationPos.Value);
					var maxHeight = attackObjectDesc.WaypointHeightMax;
					_waypoints = UnityUtility.GetWaypoints(startPos, destinationPos.Value, maxHeight);
					// Example: a 10-unit arc at speed 5 gives a 2-second arc.
					_waypointDurationSeconds = distance / _moveSpeed;
					_waypointMoveTimeSeconds = 0f;
				}
			}
			else
			{
				_waypoints = null;
			}

			// Actor must be set here, since its IsAlly is read without a null check.
			bool isAlly = Actor.IsAlly;

			string effectPathOnDespawn = attackObjectDesc.EffectPathOnDespawn;
			if (!string.IsNullOrEmpty(effectPathOnDespawn))
			{
				// For a non-ally actor with team colour on, the last "_Ally" and everything after
				// it are removed, then "_Enemy" is appended. "Fx/Bolt_Ally" becomes
				// "Fx/Bolt_Enemy" and "Fx/Bolt" becomes "Fx/Bolt_Enemy". Because of index > 0, a
				// path that begins with "_Ally" is not cut.
				if (attackObjectDesc.EffectPathOnDespawnUseTeamColor && isAlly == false)
				{
					int index = effectPathOnDespawn.LastIndexOf("_Ally");
					if (index > 0)
					{
						effectPathOnDespawn = effectPathOnDespawn.Substring(0, index);
					}
					effectPathOnDespawn = string.Format("{0}{1}", effectPathOnDespawn, "_Enemy");
				}
			}
			_effectPathOnDespawn = effectPathOnDespawn;

			string effectPathOnSpawn = attackObjectDesc.EffectPathOnSpawn;
			if (!string.IsNullOrEmpty(effectPathOnSpawn))
			{
				if (attackObjectDesc.EffectPathOnSpawnUseTeamColor && isAlly == false)
				{
					int index = effectPathOnSpawn.LastIndexOf("_Ally");
					if (index > 0)
					{
						effectPathOnSpawn = effectPathOnSpawn.Substring(0, index);
					}
					effectPathOnSpawn = string.Format("{0}{1}", effectPathOnSpawn, "_Enemy");
				}
				
				// The spawn effect is parented to this transform, and its load is awaited before
				// InitInternal. Collision stays off throughout the wait.
				yield return StartCoroutine(ProcessShowEffect(effectPathOnSpawn, transform, Vector3.zero, attackObjectDesc.DurationSeconds, true));
			}

			InitInternal(attackObjectDesc);

			Initialized = true;
			this.IsColliderReady = true;
		}

		protected abstract void InitInternal(AttackObjectDescription desc);

		public void OnGamePause()
		{
			_isPaused = true;
		}

		public void OnGameResume()
		{
			_isPaused = false;
		}

		/// <summary>
		/// Rejects units already hit and units whose type falls outside TargetObjectTypeFlag.
		/// </summary>
		public virtual bool IsValidTarget(NUnitObject target)
		{
			if (_collisionUnitObjects.Contains(target) == true)
			{
				return false;
			}

			bool isBelongTo = target.UnitObjectType.IsBelongTo(this.TargetObjectTypeFlag);
			if (isBelongTo == false)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Called from CollisionCheck and from the Target-mode overshoot in FixedUpdate. A hit
		/// effect shows only when effects are enabled and HitDesc has a path.
		/// </summary>
		public virtual void OnCollisionGround(Vector3 hitPosition)
		{
			if (this.CollisionTargetType == CollisionTargetType.UnitOnly)
			{
				return;
			}

			if (NUserManager.optUseEffects.Value && HitDesc != null && string.IsNullOrEmpty(HitDesc.HitEffectPath) == false)
			{
				EffectManager.ShowEffectAsync(HitDesc.HitEffectPath, hitPosition);
			}

			if (this.CollisionTargetType == CollisionTargetType.DestroyOnMap)
			{
				Destroy(hitPosition);
			}
			else if (this.CollisionTargetType == CollisionTargetType.MapOnly)
			{
				if (DestroyAfterNTimesCollision > 0)
				{
					Destroy(hitPosition);
				}
			}
		}
		/// <summary>
		/// Same rules as OnCollisionGround, but the hit point is this collider's transform
		/// position. Null arguments are ignored.
		/// </summary>
		public virtual void OnCollision(Collider argMyCollider, NMapObject argColMap)
		{
			if (argMyCollider == null || argColMap == null)
			{
				return;
			}

			if (this.CollisionTargetType == CollisionTargetType.UnitOnly)
			{
				return;
			}

			Vector3 hitPosition = argMyCollider.transform.position;

			if (NUserManager.optUseEffects.Value && HitDesc != null && string.IsNullOrEmpty(HitDesc.HitEffectPath) == false)
			{
				EffectManager.ShowEffectAsync(HitDesc.HitEffectPath, hitPosition);
			}

			if (this.CollisionTargetType == CollisionTargetType.DestroyOnMap) 
			{
				Destroy(hitPosition);
			}
			else if (this.CollisionTargetType == CollisionTargetType.MapOnly)
			{
				if (DestroyAfterNTimesCollision > 0)
				{
					Destroy(hitPosition);
				}
			}
		}

		/// <summary>
		/// Example: DestroyAfterNTimesCollision 3 with a 0.5 s delay. Hits 1 and 2 each turn
		/// collision readiness off for 0.5 s, and hit 3 destroys the object. With 0 there is
		/// neither a limit nor a delay window.
		/// </summary>
		public virtual void OnCollision(Vector3 hitPosition, NUnitObject collisionUnit)
		{
			if (collisionUnit == null)
			{
				return;
			}

			var attackObjectType = AttackObjectType;
            if (attackObjectType == AttackObjectType.Chain)
            {
                if (!SetNextTarget(collisionUnit))
                {
                    Destroy(hitPosition);
                }
            }
			else
            {
                _collisionUnitObjects.Add(collisionUnit);

                if (DestroyAfterNTimesCollision > 0)
                {
                    if (_collisionUnitObjects.Count >= DestroyAfterNTimesCollision)
                    {
                        Destroy(hitPosition); 
                    }
                    else if (CollisionDelayTime > 0f)
                    {
						StartCoroutine(ProcessColliderDisableForDelayTime(CollisionDelayTime));
					}
				}
            }
		}

		private IEnumerator ProcessColliderDisableForDelayTime(float delaySeconds)
		{
			IsColliderReady = false;
			yield return NGameController.ProcessWaitSeconds(delaySeconds);
			IsColliderReady = true;
		}

        /// <summary>
        /// Records the hit, then keeps chaining while the cap allows more hits and unhit targets
        /// remain. Example: 4 targets, cap 3. Hits 1 and 2 retarget; at hit 3, 3 &gt; 3 fails, the
        /// mode switches to Position and false tells the caller to destroy.
        /// </summary>
        private bool SetNextTarget(NUnitObject collisionUnit)
        {
			_collisionUnitObjects.Add(collisionUnit);

			if (DestroyAfterNTimesCollision == 0 || DestroyAfterNTimesCollision > _collisionUnitObjects.Count)
			{
				if (Targets.Count > _collisionUnitObjects.Count)
				{
					StartCoroutine(ProcessSetNextTargetInternal(CollisionDelayTime));
					return true;
				}
			}

			_moveType = BaseMoveType.Position;
			_moveSqrDistance = GameRule.Data.SqrAttackObjectDestroyDistance;
			_waypoints = null;

			return false;
		}

		/// <summary>
		/// After the delay it takes the first target in list order that is unhit and targetable.
		/// The limits are checked again after the wait; if no target qualifies, the object is
		/// destroyed where it stands.
		/// </summary>
		private IEnumerator ProcessSetNextTargetInternal(float delayTime)
		{
			yield return StartCoroutine(ProcessColliderDisableForDelayTime(delayTime));

			var nextTarget = Targets.FirstOrDefault(target => _collisionUnitObjects.Contains(target) == false
															&& target.IsTargetable);
			if (nextTarget != null)
			{
				if (DestroyAfterNTimesCollision == 0 || DestroyAfterNTimesCollision > _collisionUnitObjects.Count)
				{
					if (Targets.Count > _collisionUnitObjects.Count)
					{
						_moveTarget = nextTarget;

						// Aims from the current position, not the spawn point.
						_moveDirection = (_moveTarget.Position - transform.position).normalized;
						_moveBaseOffsetY = _moveTarget.Height * 0.7f;

						yield break;
					}
				}
			}

			Destroy(Tf.position);
        }

        /// <summary>
        /// Each non-null behaviour gets its own argument and starts through
        /// SceneBase.ReqStartCoroutine rather than this component's StartCoroutine. The position is
        /// the collider's own position or the passed hit point, depending on
        /// BasePositionTypeOnDestroyed.
        /// </summary>
        protected void ExecuteBehaviourDescsOnDestroyed(Vector3 hitPosition)
        {
			if (BehaviourDescsOnDestroyed == null)
			{
				return;
			}

			for (int i = 0, count = BehaviourDescsOnDestroyed.Length; i < count; ++i)
			{
                var behaviourDesc = BehaviourDescsOnDestroyed[i];
				if (behaviourDesc == null)
				{
					continue;
				}

				var skillArg = new SkillSystem.Argument()
				{
					Actor = Actor,
					Targets = null,
					Position = BasePositionTypeOnDestroyed == ColliderBasePositionType.ColliderBasePosition ? Tf.position : hitPosition,
					Direction = Tf.forward,
					StatusDataOnBuffActionTime = this.StatusDataOnBuffActionTime,
					BuffActionMultiplier = BuffActionMultiplier,
					TargetSideTypeFlag = this.TargetSideTypeFlag,
					TargetObjectTypeFlag = this.TargetObjectTypeFlag,
					SpellCardId = SpellCardId,
				};

				var resultBehaviour = behaviourDesc.GetActionBehaviour();
				SceneBase.ReqStartCoroutine(resultBehaviour.ProcessExecute(behaviourDesc, skillArg, null));
			}
		}

		public bool IsDestroyed
		{
			get { return _destroyTickCount == 0; }
		}

		/// <summary>
		/// Only the first call takes effect. A null position skips the destroy behaviours, which
		/// the failure paths in ProcessInit rely on. A force flag skips the one-frame wait in
		/// ProcessDestroy.
		/// </summary>
		public void Destroy(Vector3? position, bool force = false)
		{
			if (IsDestroyed == true)
			{
				return;
			}

			_destroyTickCount = 0;

			if (position != null)
			{
                var pos = position.Value;
				if (CollisionTargetType == CollisionTargetType.MapOnly)
				{
                    pos.y = 0;
                }

                ExecuteBehaviourDescsOnDestroyed(pos);
			}

			StartCoroutine(ProcessDestroy(force));
		}
		public IEnumerator ProcessDestroy(bool force)
		{
			if (Initialized == false && force == false)
			{
				yield return null;
			}

			if (NUserManager.optUseEffects.Value == true && string.IsNullOrEmpty(_effectPathOnDespawn) == false)
			{
				// The despawn effect has no parent, so it outlives this object and is despawned by
				// its own 5-second timer.
				yield return StartCoroutine(ProcessShowEffect(_effectPathOnDespawn, null, Tf.localPosition, 5f));
			}

			if (_audioObjectOnSpawned != null)
			{
				_audioObjectOnSpawned.Stop();
				_audioObjectOnSpawned = null;
			}

			if (string.IsNullOrEmpty(_soundNameOnDestroyed) == false)
			{
				ObvaTro.SoundManager.ReqPlayEffectGroup(_soundNameOnDestroyed);
			}

			if (transform != null)
			{
				// Goes from the last child down, so indices stay valid if despawning removes a
				// child from this transform.
				for (int i = transform.childCount - 1; i >= 0; --i)
				{
					NPoolManager.DespawnEffect(transform.GetChild(i));
				}
			}
			
			
			OnDestroyed(this);
		}

		/// <summary>
		/// Waits for the pooled effect through the spawn callback. A parented effect stays a child,
		/// shown only while the object is not destroyed, and is returned in ProcessDestroy. An
		/// unparented effect gets a CallBackTimer that returns it after duration.
		/// </summary>
		public IEnumerator ProcessShowEffect(string effectPrefabPath, Transform parentTransform, Vector3 localPosition, float duration, bool useEffectRotation = false)
		{
			Transform tf = null;
			yield return StartCoroutine(NPoolManager.ProcessSpawnEffect(effectPrefabPath, rhs => tf = rhs));

			tf.SetParent(parentTransform);
			tf.localPosition = localPosition;

			tf.localRotation = useEffectRotation ? NPoolManager.GetPrefab(ResourceCategoryType.Effect, tf).localRotation : Quaternion.identity;
			UnityUtility.EnableTrailRenderersInChildren(tf);

			if (parentTransform != null)
			{
				tf.gameObject.SetActive(!IsDestroyed);
			}
			else
			{
				tf.gameObject.SetActive(true);

				var timer = tf.gameObject.GetComponent<CallBackTimer>() ?? tf.gameObject.AddComponent<CallBackTimer>();
				
				timer.StartTimer(duration, TimerEnded);
				void TimerEnded(Transform effectTf)
				{
					NPoolManager.DespawnEffect(effectTf);
				}
			}
		}

		/// <summary>
		/// The checks run in order: not initialized or paused, already destroyed, game paused,
		/// expired. Stop mode only tests contact in place, and Curve mode uses its own update;
		/// every other mode steers and then moves.
		/// </summary>
		private void FixedUpdate()
		{
			if (Initialized == false || _isPaused == true)
			{
				return;
			}

			if (IsDestroyed == true)
			{
				return;
			}

			if (NGameController.isGamePaused == true)
			{
				return;
			}

			if (NGameController.IsOutOfBattle == true || NGameController.GameControlTick >= _destroyTickCount)
			{
				Destroy(Tf.position);
				return;
			}

			switch (_moveType)
			{
				case BaseMoveType.Stop:
					CollisionCheck(Tf.position);
					return;

				case BaseMoveType.Curve:
					UpdateMoveCurve();
					return;
			}

			//for Waypoints
			if (_waypoints != null)
			{
				// Example: a 2 s arc with 10 waypoints at 0.5 s gives floor(0.5 / 2 × 10) = 2, so
				// the object faces waypoint 2. Once the index or time runs past the end, the arc
				// is dropped and normal steering resumes.
				if (_waypointMoveTimeSeconds > _waypointDurationSeconds)
				{
					_waypoints = null;
				}

				if (_waypoints != null)
				{
					_waypointMoveTimeSeconds += Time.fixedDeltaTime;
					int waypointIndex = Mathf.FloorToInt(_waypointMoveTimeSeconds / _waypointDurationSeconds * _waypoints.Length);
					if (waypointIndex < _waypoints.Length)
					{
						Tf.LookAt(_waypoints[waypointIndex]);
						_moveDirection = Tf.forward;
					}
					else
					{
						_waypoints = null;
					}
				}
			}
			else if (_moveType == BaseMoveType.Target)
			{
				if (_moveTarget != null && _moveTarget.IsTargetable == true)
				{
					Tf.LookAt(_moveTarget.Position + (Vector3.up * _moveBaseOffsetY));
					_moveDirection = Tf.forward;
				}
				else
				{
					// When the target is lost, the object keeps flying straight along its last
					// direction.
					_moveType = BaseMoveType.Direction;
					_waypoints = null;
				}
			}
			else if (_moveType == BaseMoveType.Position)
			{
				// Example: spawn (0,0,0) and end (0,0,6) give 36. The object is destroyed once its
				// squared distance from spawn reaches 36.
				if (_moveSqrDistance <= Vector3.SqrMagnitude(Tf.position - _spawnPosition))
				{
					Destroy(Tf.position);
					
					return;
				}

				Tf.LookAt(Tf.position + _moveDirection);
			}
			else if (_moveType == BaseMoveType.Direction)
			{
				Tf.LookAt(Tf.position + _moveDirection);
			}

			// Lerp clamps t to [0,1], so each step moves speed × fixedDeltaTime. For example,
			// speed 10 at 0.02 s moves 0.2 units.
			var nextPos = Vector3.Lerp(Tf.position, Tf.position + (_moveDirection * _moveSpeed), Time.fixedDeltaTime);

			if(_moveType == BaseMoveType.Target)
			{
				var targetPos = _moveTarget.Tf.position + (Vector3.up * _moveBaseOffsetY);

				var toTargetDirection = targetPos - Tf.position;
				toTargetDirection.Normalize();

				var toNextPosDirection = targetPos - nextPos;
				toNextPosDirection.Normalize();

				// A negative dot means this step would pass the target. The object then snaps onto
				// the aim point and triggers the hit itself.
				var dot = Vector3.Dot(toTargetDirection, toNextPosDirection);
				if(dot < 0)
				{
					nextPos = targetPos;
					Tf.position = nextPos;

					_moveTarget.TriggerAttackObjectEnter_op(this);

					if (CollisionTargetType == CollisionTargetType.DestroyOnMap)
					{
						OnCollisionGround(nextPos);
					}
				}
			}

			// The position is committed unless a ground hit destroyed the shot; a destroying
			// ground hit leaves the shot where it was.
			if(CollisionCheck(nextPos) || IsDestroyed == false)
			{
				Tf.position = nextPos;
			}
		}

		
		/// <summary>
		/// Returns false only for a ground hit by a MapOnly or DestroyOnMap object. It tests every
		/// candidate on each call, whether already hit or not.
		/// </summary>
		private bool CollisionCheck(Vector3 nextPos) 
		{
			if (UseDeterminedTargets == true)
			{
				var count = Targets.Count;
				for (int i = 0; i < count; i++)
				{
					this.Attack(Targets[i], nextPos);
				}
			}
			else
			{
				switch(TargetSideTypeFlag)
				{
					case TargetSideTypeFlag.Enemy:
						// An ally actor's enemies are in the PlayerRight list, and a non-ally
						// actor's enemies are in PlayerLeft.
						if (Actor.IsAlly == true)
						{
							AttackTeamSide(TeamSide.PlayerRight, nextPos);
						}
						else
						{
							AttackTeamSide(TeamSide.PlayerLeft, nextPos);
						}
						break;
					case TargetSideTypeFlag.Ally:
						DebugEmpty.LogErrorFormat("-------------------- TargetSideTypeFlag.Ally --------------------");
						if (Actor.IsAlly == true)
						{
							AttackTeamSide(TeamSide.PlayerLeft, nextPos);
						}
						else
						{
							AttackTeamSide(TeamSide.PlayerRight, nextPos);
						}
						break;
					case TargetSideTypeFlag.All:
						DebugEmpty.LogErrorFormat("-------------------- TargetSideTypeFlag.All --------------------");
						AttackTeamSide(TeamSide.PlayerLeft, nextPos);
						AttackTeamSide(TeamSide.PlayerRight, nextPos);
						break;
				}				
			}

			if (CollisionTargetType == CollisionTargetType.MapOnly || CollisionTargetType == CollisionTargetType.DestroyOnMap)
			{
				if ((nextPos.y - _radius) < 0)
				{
					OnCollisionGround(nextPos);
					return false;
				}
			}

			return true;
		}

		private void AttackTeamSide(TeamSide targetSide, Vector3 pos)
		{
            var unitList = NGameController.GetUnitList(targetSide);
			var count = unitList.Count;
			for (int i = 0; i < count; i++)
			{
                var unitObject = unitList[i];
				Attack(unitObject, pos);
			}
		}
		
		/// <summary>
		/// Castles use a test along the X axis only. Other units use a sphere test on the summed
		/// radii. Example: _radius 0.5 and target radius 1 mean contact below 1.5 units, compared
		/// as less than 2.25 squared.
		/// </summary>
		private void Attack(NUnitObject target, Vector3 pos)
		{
			if (target == null)
			{
				return;
			}

			var isContact = false;

			if (target.UnitObjectType == UnitObjectType.Castle)
			{
				float hitX = target.Position.x + target.ColliderCenter.x;
				if (Mathf.Abs(hitX - pos.x) < _radius)
				{
					isContact = true;
				}
			}
			else
			{
				float radius = _radius + target.ColliderRadius;
				radius *= radius;
				if ((target.Position + target.ColliderCenter - pos).sqrMagnitude < radius)
				{
					isContact = true;
				}
			}

			if (isContact == true)
			{
				target.TriggerAttackObjectEnter_op(this);
			}
		}

		#region move curve
		float m_fSpawnTime;
		float m_fMoveDuration;
		float m_fGravity;

		/// <summary>
		/// Speed and first time estimate are each jittered by ±10%. The target's position predicted
		/// for that time becomes the end point, and the duration is recomputed from it.
		/// _moveDirection then holds the launch velocity from GetThrowSpeed, and m_fGravity is
		/// filled by the same call.
		/// </summary>
		private void InitMoveCurve(NUnitObject argTarget, float argHeight)
		{
			if(argTarget == null)
			{
				DebugEmpty.LogErrorFormat("ProcessInit() Move Target is empty. MoveType={0}", _moveType);
				Destroy(null, true);
				return;
			}

			_moveSpeed = _moveSpeed * UnityEngine.Random.Range(0.9f, 1.1f);  //조금 다르게 움직이게 하기 위해서.
			Vector3 vecDistance = argTarget.Position - _spawnPosition;
			float fMoveDur = _moveSpeed > 0f ? vecDistance.magnitude / _moveSpeed : 1f;
			fMoveDur *= UnityEngine.Random.Range(0.9f, 1.1f);  //조금 다르게 움직이게 하기 위해서.

			Vector3 vecEnd = argTarget.GetPredicatedPosition(fMoveDur);

			vecDistance = vecEnd - _spawnPosition;
			fMoveDur = _moveSpeed > 0f ? vecDistance.magnitude / _moveSpeed : 1f;


			m_fSpawnTime = Time.time;
			m_fMoveDuration = fMoveDur;
			_moveDirection = ObvaTro.UtilPhysics.GetThrowSpeed(m_fMoveDuration, argHeight, vecDistance, out m_fGravity);
		}

		private void UpdateMoveCurve()
		{
			// Computed in closed form from the spawn point and the time since m_fSpawnTime. A
			// ground hit leaves the position unchanged.
			Vector3 vecPos = _spawnPosition + ObvaTro.UtilPhysics.GetThrowPosition(_moveDirection, m_fGravity, m_fSpawnTime, m_fMoveDuration, Time.time);
			Tf.LookAt(vecPos);

			if (CollisionCheck(vecPos))
			{
				Tf.position = vecPos;
			}
		}
		#endregion
	}
}
