using System.Collections.Generic;
using FenbeTia;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The skill rules a battle rests on, on units spawned as UnitObjectManager sets them up after the pool.</summary>
	public class SkillTests
	{
		const int Attacker = 990001, CriticalAttacker = 990002, Defender = 990003, Tank = 990004;

		class Stage : IStageData
		{
			public STAGE_TYPE type { get { return default(STAGE_TYPE); } }
			public int spawnMaxCount { get { return 0; } }
			public int[] spawnRepeat_StartArray { get { return new int[0]; } }
			public float spawnInterval { get { return 0f; } }
			public string[] spawnNames { get { return new string[0]; } }
			public string[] spawnBossNames { get { return new string[0]; } }
		}

		class Controller : NGameController
		{
			public static void ClearUnits() { UnitMap.Clear(); LeftUnitList.Clear(); RightUnitList.Clear(); }
		}

		/// <summary>The play scene's battle objects (scene, game controller, message processor), the unit rows (UnitTable
		/// and UnitTable_Status are plain tables; these rows stand in for shipped ones) and a started stage.</summary>
		static void Battle()
		{
			TestGame.Fresh();
			Controller.ClearUnits();
			new GameObject("PlayScene").AddComponent<SceneBase>();
			if (NGameController.Instance == null)
				new GameObject("GameController", typeof(NGameController));
			new GameObject("PlayMessageProcessor").AddComponent<NPlayMessageProcessor>();
			NGameController.SetRandomSeed(1);
			NUnitObject.SetRandomSeed(1);
			Row(Attacker, "\"PhysicalDamage\":100,\"AbilityPower\":40,\"CriticalChance\":0");
			Row(CriticalAttacker, "\"PhysicalDamage\":100,\"CriticalChance\":1");
			Row(Defender, "\"MaxHp\":1000,\"Armor\":50,\"MagicResistance\":100");
			Row(Tank, "\"MaxHp\":2000");
			NGameController.StartStage(new Stage(), 1);
		}

		static void Row(int id, string status)
		{
			Unit.Table[id] = JsonHelper.DeserializeObject<Unit>("{\"Id\":" + id + ",\"UnitObjectType\":\"Enemy\",\"Radius\":0.5,\"Height\":2,\"Scale\":1,\"Weight\":1}");
			UnitStatus.Table[id] = JsonHelper.DeserializeObject<UnitStatus>("{\"Id\":" + id + ",\"Status\":{" + status + "},\"StatusPerLevel\":{}}");
		}

		/// <summary>UnitObjectManager.SpawnUnit past NPoolManager (its prefab is named by the encrypted ResourceCategoryTable),
		/// then OnSpawn as NHeroManager.SpawnUnit does.</summary>
		static NUnitObject Spawn(int unitId, TeamSide team, float x)
		{
			Unit unitData = Unit.GetTableData(unitId);
			var go = new GameObject(unitId.ToString());    // the character prefab: collider, bake info, model
			go.AddComponent<CapsuleCollider>();
			var model = new GameObject("Model");
			model.transform.SetParent(go.transform);
			go.AddComponent<UnitObjectBakeInfo>().ModelInfos.Add(new ModelInfo { ModelObject = model, Animation = model.AddComponent<Animation>(), AnimationClips = new AnimationClip[0], CenterTf = model.transform, TopTf = model.transform });
			var unit = go.AddComponent(unitData.UnitObjectType.GetUnitObjectType()) as NUnitObject;
			unit.State = NUnitObject.BasicStateType.Despawned;
			unit.InitUnitOnce(unitData, 0f);
			unit.Init(NGameController.AllocateUnitObjectId(), team.GetLayer(), team, 1);
			unit.OnSpawn(new Vector3(x, 0f, 0f), team == TeamSide.PlayerLeft ? Vector3.right : Vector3.left, null, 0);
			return unit;
		}

		/// <summary>Runs a behaviour as a skill action does (ActionBehaviour.ProcessExecute on the scene) for a few frames.</summary>
		static void Execute(BehaviourDescription desc, NUnitObject actor, NUnitObject target, SkillActionType actionType, int frames = 2)
		{
			Execute(desc, actor, new List<NUnitObject> { target }, actionType, frames);
		}

		static void Execute(BehaviourDescription desc, NUnitObject actor, List<NUnitObject> targets, SkillActionType actionType, int frames = 2)
		{
			var arg = new SkillSystem.Argument { Actor = actor, Targets = targets, SkillActionType = actionType, BuffActionMultiplier = 1, AttackSpeedMultiplier = 1f };
			SceneBase.ReqStartCoroutine(desc.GetActionBehaviour().ProcessExecute(desc, arg));
			StandIn.RunFrames(frames);
		}

		[Fact]
		public void Damage_IsStatusTimesFactor_DoubledOnCritical_ReducedByArmourOrMagicResistance()
		{
			Battle();
			var target = Spawn(Defender, TeamSide.PlayerRight, 5f);
			Assert.Equal(1000f, target.Hp);

			// 100 * 1.5 against Armor 50: 150 * 100 / 150 = 100; a skill without UseCriticalChance never rolls.
			Execute(BehaviourDescDamage.CreateDamage(DamageType.Physical, StatusType.PhysicalDamage, 1.5f, true), Spawn(Attacker, TeamSide.PlayerLeft, 0f), target, SkillActionType.Active);
			Assert.Equal(900f, target.Hp, 3);

			// A default attack rolls CriticalChance 1: 150 * 2 * 100 / 150 = 200.
			Execute(BehaviourDescDamage.CreateDamage(DamageType.Physical, StatusType.PhysicalDamage, 1.5f, true), Spawn(CriticalAttacker, TeamSide.PlayerLeft, 0f), target, SkillActionType.Default);
			Assert.Equal(700f, target.Hp, 3);

			// Magical damage meets MagicResistance 100, not Armor: 40 * 2 * 100 / 200 = 40.
			Execute(BehaviourDescDamage.CreateDamage(DamageType.Magical, StatusType.AbilityPower, 2f, true), Spawn(Attacker, TeamSide.PlayerLeft, 0f), target, SkillActionType.Active);
			Assert.Equal(660f, target.Hp, 3);

			// A return to base starts its follow-up damage once, on all its targets: 100 to each.
			var second = Spawn(Defender, TeamSide.PlayerRight, 6f);
			var back = new BehaviourDescReturnToBase { BehaviourDescsOnReturnToBase = new BehaviourDescription[] { BehaviourDescDamage.CreateDamage(DamageType.Physical, StatusType.PhysicalDamage, 1.5f, true) } };
			Execute(back, Spawn(Attacker, TeamSide.PlayerLeft, 0f), new List<NUnitObject> { target, second }, SkillActionType.Active);
			Assert.Equal(new[] { 560f, 900f }, new[] { target.Hp, second.Hp });
		}

		[Fact]
		public void Buff_StacksUpToItsMaximum_AndIsRemovedAfterItsDuration()
		{
			Battle();
			var unit = Spawn(Defender, TeamSide.PlayerRight, 0f);
			var buff = new BehaviourDescBuff
			{
				Name = "ArmorUp", Category = BuffCategory.Normal, DurationSeconds = 1f, MaximumStackCount = 2,
				StatusChangeDatas = new[] { StatusLevelData.Create(StatusType.Armor, 10f, 0f, false) }
			};

			Execute(buff, unit, unit, SkillActionType.Active, 1);
			Assert.Equal(60f, unit.GetStatusValue(StatusType.Armor));
			Execute(buff, unit, unit, SkillActionType.Active, 1);
			Assert.Equal(70f, unit.GetStatusValue(StatusType.Armor));
			Execute(buff, unit, unit, SkillActionType.Active, 1);
			Assert.Equal(70f, unit.GetStatusValue(StatusType.Armor));    // at MaximumStackCount
			Assert.True(unit.HasBuff("ArmorUp"));

			// The name given again with other entries takes back the Armor the old ones gave.
			buff.StatusChangeDatas = new[] { StatusLevelData.Create(StatusType.MagicResistance, 10f, 0f, false) };
			Execute(buff, unit, unit, SkillActionType.Active, 1);
			Assert.Equal(50f, unit.GetStatusValue(StatusType.Armor));

			// A shrinking debuff given twice is undone once, back to the model's own size.
			var shrink = new BehaviourDescDebuff { Name = "Shrink", DurationSeconds = 1f, MaximumStackCount = 2, ChangeModelScale = -0.2f };
			Transform model = unit.GetComponent<UnitObjectBakeInfo>().ModelInfos[0].ModelObject.transform;
			Execute(shrink, unit, unit, SkillActionType.Active, 1);
			Execute(shrink, unit, unit, SkillActionType.Active, 1);

			StandIn.RunFrames(40);    // past DurationSeconds at 30 ticks a second
			Assert.False(unit.HasBuff("ArmorUp"));
			Assert.Equal(50f, unit.GetStatusValue(StatusType.Armor));
			StandIn.RunFrames(20);    // the scale tweens back over 0.5 s
			Assert.Equal(1f, model.localScale.x, 3);
		}

		[Fact]
		public void Stun_BlocksMovingAndAttacking_UntilItsDurationEnds()
		{
			Battle();
			var unit = Spawn(Defender, TeamSide.PlayerRight, 0f);
			var stun = new BehaviourDescCrowdControl { Desc = new CrowdControlDescStun { DurationSeconds = 1f } };

			Execute(stun, unit, unit, SkillActionType.Active, 1);
			Assert.True(unit.CrowdControlSystem.Exists(CrowdControlType.Stun));
			Assert.False(unit.IsSelfMovable());
			Assert.False(unit.CrowdControlSystem.State.IsDefaultAttackable);
			Assert.False(unit.CrowdControlSystem.State.IsSkillCastable);

			StandIn.RunFrames(40);
			Assert.False(unit.CrowdControlSystem.Exists(CrowdControlType.Stun));
			Assert.True(unit.IsSelfMovable());
			Assert.True(unit.CrowdControlSystem.State.IsDefaultAttackable);

			// Knocked back, it faces away from the push; a move action asked for meanwhile is refused and doesn't turn it.
			unit.MoveSystem.TryChangeState(MoveStateType.KnockBack, null, new Vector3(2f, 0f, 0f), 1f);
			unit.OnMoveActionExecuted(new Vector3(0f, 0f, 3f), 1f);
			StandIn.RunFrames(10);
			Assert.Equal(MoveStateType.KnockBack, unit.MoveSystem.StateType);
			Assert.Equal(-1f, unit.Tf.forward.x, 3);
		}

		[Fact]
		public void TargetFilters_ChooseTheClosestAndTheLowestHpEnemy()
		{
			Battle();
			var actor = Spawn(Attacker, TeamSide.PlayerLeft, 0f);
			var near = Spawn(Defender, TeamSide.PlayerRight, 3f);
			var far = Spawn(Defender, TeamSide.PlayerRight, 8f);
			var tank = Spawn(Tank, TeamSide.PlayerRight, 12f);
			Spawn(Defender, TeamSide.PlayerLeft, 1f);    // an ally nearer still is not an enemy
			far.UpdateHp(-300f);
			near.UpdateHp(-100f);

			var closest = new TargetDescription { Side = TargetSideTypeFlag.Enemy, ObjectType = UnitObjectTypeFlag.Enemy, Filters = new TargetFilter[] { new TargetFilterClosest() } };
			var lowestHp = new TargetDescription { Side = TargetSideTypeFlag.Enemy, ObjectType = UnitObjectTypeFlag.Enemy, Filters = new TargetFilter[] { new TargetFilterLowestHp() } };
			var list = new List<NUnitObject>();

			Assert.Equal(new[] { near }, closest.GetTargets(actor));
			closest.GetTargets_op(list, actor);
			Assert.Equal(new[] { near }, list);
			Assert.Equal(new[] { far }, lowestHp.GetTargets(actor));
			lowestHp.GetTargets_op(list, actor);
			Assert.Equal(new[] { far }, list);

			// Without its own MaxHp the HP filter bounds each enemy by that enemy's max HP, call after call.
			var healthy = new TargetDescription { Side = TargetSideTypeFlag.Enemy, ObjectType = UnitObjectTypeFlag.Enemy, Filters = new TargetFilter[] { new TargetFilterHp { MinHpPercent = 0.8f } } };
			Assert.Equal(new[] { near, tank }, healthy.GetTargets(actor));
			Assert.Equal(new[] { near, tank }, healthy.GetTargets(actor));
		}
	}
}
