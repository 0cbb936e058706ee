/*
 * Shared enumerations and two small interfaces name game states, unit kinds, stat options,
 * currencies, shop tabs, skill and movement settings, resource categories and guild error codes.
 * No methods are declared here. The types only fix integer values, so changing a member's value or
 * its place in a list changes what stored or sent numbers mean. Several enums hold single bit
 * values, and those marked [Flags] also define combined masks. Some members are aliases that share
 * another member's value, so they compare equal and cannot be told apart at run time.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Linq;

namespace FenbeTia
{
	/// <summary>
	/// Members take implicit values 0 to 5 in the order listed, so Title is 5; inserting a member
	/// shifts every later value.
	/// </summary>
	public enum GameState
	{
		None,
		Preparing,			// 클라 서버 동기화 대기 (서버 연결시)
		BattleReady,		// 전투 준비중(카운트다운)
		BattleStarted,		// 전투중
		BattleFinished,		// 전투 끝
		Title,
		/// <summary>
		/// NONE is an alias of None (0), so the two compare equal.
		/// </summary>
		NONE = None,
	}

	public interface IUserUnit
	{
		int unitID { get; }
		int level { get; }
	}

	public enum TeamSide
	{
		None,
		PlayerLeft,
		PlayerRight,
		/// <summary>
		/// EnemyRight and InvaderRight are aliases of PlayerRight (2), so a test against any one of
		/// the three names matches all of them.
		/// </summary>
		EnemyRight = PlayerRight,
		InvaderRight = PlayerRight,
	}

	public enum LOBBY_MODE
	{
		NONE,
		CASTLE,
		TOWN,
	}

	public enum MAP_OBJECT_TYPE
	{
		NONE,
		CASTLE_POSITION,
	}

	/// <summary>
	/// No member has an explicit value, so values count up from TITLE_SCREEN = 0 and do not equal
	/// the stage numbers in the names: STAGE_1_START is 4 and STAGE_1_CLEAR is 5. Adding a member
	/// anywhere but at the end renumbers every member after it.
	/// </summary>
	public enum FUNNEL
	{
		TITLE_SCREEN,
		TOUCH_START,
		LOADING_PLAY_SCENE,
		READY_PLAY_SCENE,

		STAGE_1_START,
		STAGE_1_CLEAR,
		STAGE_2_START,
		STAGE_2_CLEAR,

		STAGE_3_START,
		STAGE_3_CLEAR,
		STAGE_4_START,
		STAGE_4_CLEAR,

		STAGE_5_START,
		STAGE_5_CLEAR,
		STAGE_6_START,
		STAGE_6_CLEAR,

		STAGE_7_START,
		STAGE_7_CLEAR,
		STAGE_8_START,
		STAGE_8_CLEAR,

		STAGE_9_START,
		STAGE_9_CLEAR,
		STAGE_10_START,
		STAGE_10_CLEAR,

		/// <summary>
		/// From here the names skip stages, from every stage to every fifth stage, yet the integer
		/// values still rise by one: STAGE_15_START directly follows STAGE_10_CLEAR.
		/// </summary>
		STAGE_15_START,
		STAGE_15_CLEAR,
		STAGE_20_START,
		STAGE_20_CLEAR,

		STAGE_25_START,
		STAGE_25_CLEAR,
		STAGE_30_START,
		STAGE_30_CLEAR,

		STAGE_35_START,
		STAGE_35_CLEAR,
		STAGE_40_START,
		STAGE_40_CLEAR,

		STAGE_45_START,
		STAGE_45_CLEAR,
		STAGE_50_START,
		STAGE_50_CLEAR,

		STAGE_60_START,
		STAGE_60_CLEAR,
		STAGE_70_START,
		STAGE_70_CLEAR,

		STAGE_80_START,
		STAGE_80_CLEAR,
		STAGE_90_START,
		STAGE_90_CLEAR,

		STAGE_100_START,
		STAGE_100_CLEAR,
		STAGE_150_START,
		STAGE_150_CLEAR,

		STAGE_200_START,
		STAGE_200_CLEAR,
		STAGE_250_START,
		STAGE_250_CLEAR,

		STAGE_300_START,
		STAGE_300_CLEAR,
		STAGE_350_START,
		STAGE_350_CLEAR,

		STAGE_400_START,
		STAGE_400_CLEAR,
		STAGE_450_START,
		STAGE_450_CLEAR,

		STAGE_500_START,
		STAGE_500_CLEAR,
		STAGE_1000_START,
		STAGE_1000_CLEAR,

		STAGE_1500_START,
		STAGE_1500_CLEAR,
		STAGE_2000_START,
		STAGE_2000_CLEAR,

		STAGE_2500_START,
		STAGE_2500_CLEAR,
		STAGE_3000_START,
		STAGE_3000_CLEAR,

		STAGE_3500_START,
		STAGE_3500_CLEAR,
		STAGE_4000_START,
		STAGE_4000_CLEAR,

		STAGE_4500_START,
		STAGE_4500_CLEAR,
		STAGE_5000_START,
		STAGE_5000_CLEAR,

		STAGE_6000_START,
		STAGE_6000_CLEAR,
		STAGE_7000_START,
		STAGE_7000_CLEAR,

		STAGE_8000_START,
		STAGE_8000_CLEAR,
		STAGE_9000_START,
		STAGE_9000_CLEAR,

		STAGE_10000_START,
		STAGE_10000_CLEAR,
		STAGE_20000_START,
		STAGE_20000_CLEAR,

		STAGE_30000_START,
		STAGE_30000_CLEAR,
		STAGE_40000_START,
		STAGE_40000_CLEAR,

		STAGE_50000_START,
		STAGE_50000_CLEAR,
		STAGE_60000_START,
		STAGE_60000_CLEAR,

		STAGE_70000_START,
		STAGE_70000_CLEAR,
		STAGE_80000_START,
		STAGE_80000_CLEAR,

		STAGE_90000_START,
		STAGE_90000_CLEAR,
		STAGE_100000_START,
		STAGE_100000_CLEAR,
	}

	public enum TUTORIAL_ACTION
	{
		NONE,
		USE_ACTIVE_SKILL,
	}

	public enum STAT_OPTION
	{
		NONE = 0,

		// Add Options Begin : 1000 ~ 1499 && 2000 ~ 2499
		GOLD_EARN_FROM_MOB = 1001,
		EXP_EARN_FROM_MOB = 1002,
		HERO_SKILL_COOLTIME = 1003,
		ARCHER_DAMAGE = 1004,
		ARCHER_CRITICAL_RATE = 1005,
		ARCHER_ATTACK_SPEED = 1006,
		MP_REGEN_AMOUNT = 1007,
		SUMMONS_DAMAGE = 1008,
		SUMMONS_DURATION = 1009,
		SUMMONS_CRITICAL = 1010,
		CASTLE_MAX_HP = 1011,
		CASTLE_MAX_MP = 1012,
		TOWER_DAMAGE = 1013,
		TOWER_CRITICAL = 1014,
		CAPTAIN_DAMAGE = 1015,
		CAPTAIN_CRITICAL = 1016,
		CAPTAIN_MAX_HP = 1017,
		HERO_DAMAGE = 1018,
		HERO_CRITICAL = 1019,
		// Add Options End

		// Rate Unit Options : 1500 ~ 1999 && 2500 ~ 2999
		RATE_UNIT_OPTIONS = 1500,
		UNIT_DAMAGE = 1501,
		UNIT_ATTACK_SPEED = 1502,
		UNIT_CRITICAL_RATE = 1503,
		UNIT_SKILL_COOLTIME = 1504,
		UNIT_SKILL_MP = 1505,
		UNIT_SKILL_HP = 1506,

		// Add Unit Options
		ADD_UNIT_OPTIONS = 2500,
		/// <summary>
		/// ADD_UNIT_OPTIONS and UNIT_GOLD_EARN_FROM_MOB_ADD both equal 2500, so they compare equal
		/// and a stored 2500 cannot say which name was meant.
		/// </summary>
		UNIT_GOLD_EARN_FROM_MOB_ADD = 2500,
		UNIT_DAMAGE_ADD = 2501,
		UNIT_SKILL_COOLTIME_ADD = 2504,
		UNIT_HP_ADD = 2506,

		/// <summary>
		/// This band is declared after the 2500 band but numbered from 2000, so source order does
		/// not follow value order. The _ADD members sit 1000 above a matching option:
		/// GOLD_EARN_FROM_MOB 1001 gives GOLD_EARN_FROM_MOB_ADD 2001, and UNIT_DAMAGE 1501 gives
		/// UNIT_DAMAGE_ADD 2501.
		/// </summary>
		ADD_OPTIONS = 2000,
		GOLD_EARN_FROM_MOB_ADD = 2001,
		CASTLE_MAX_HP_ADD = 2011,
		CASTLE_MAX_MP_ADD = 2012,
		ARCHER_DAMAGE_ADD = 2004,
		SUMMONS_DAMAGE_ADD = 2008,
		TOWER_DAMAGE_ADD = 2013,
		CAPTAIN_DAMAGE_ADD = 2015,
		HERO_DAMAGE_ADD = 2018,
	}

	/// <summary>
	/// Json.NET reads and writes these members by name, so renaming a member breaks existing JSON,
	/// while reordering does not. Casting to int still gives the order-based values 0 to 18.
	/// </summary>
	[JsonConverter(typeof(StringEnumConverter))]
	public enum StatusType
	{
		None = 0,
		SightRange,
		AttackRange,
		MaxHp,
		SkillChargeSpeed,
		MoveSpeed,
		Armor,
		MagicResistance,
		PhysicalDamage,
		AbilityPower,
		AttackSpeed,
		CriticalChance,
		SpellCooldownReduction,
		ManaRegenerationSpeed,
		ChampionManaRegenerationSpeed,
		InitMana,
		GuardDuration,
		GuardAttackRate,
		Skill1_Mana,
	}

	public enum CrowdControlType
	{
		None = 0,

		Pause,
		Frozen,
		Stoned,
		Confused,
		KnockBackAirborne,
		ReverseKnockBackAirborne,
		Airborne,
		GrabAirborne,
		Stun,
		Sleep,
		Polymorphed,
		Silenced,
		Feared,
		Charged,
		Retreat,

		Hidden,
		Immortal,
		Invincible,
		UnStoppable,
		Taunted,
		Aiming,
		Siege,
		UnTargetable,

		NoneShaderChangeImmortal,
	};

	/// <summary>
	/// This enum holds single bit values but has no [Flags]. Its members match UnitObjectTypeFlag
	/// value for value, so a cast between the two keeps the name. Bit 7 is unused, and Team sits
	/// alone at bit 23.
	/// </summary>
	public enum UnitObjectType
	{
		None = 0,

		Summoner = 1 << 0,
		GuardTower = 1 << 1,
		Champion = 1 << 2,
		MinionSmall = 1 << 3,
		MinionMedium = 1 << 4,
		MinionLarge = 1 << 5,
		Building = 1 << 6,
		Team = 1 << 23,

		Castle = 1 << 8,
		Archer = 1 << 9,
		Hero = 1 << 10,
		Captain = 1 << 11,
		Enemy = 1 << 12,
		EnemyBoss = 1 << 13,
		Tower = 1 << 14,
		Guard = 1 << 15,
		EnemyArcher = 1 << 16,
		EnemyCastle = 1 << 17,
	}

	[Flags]
	public enum UnitObjectTypeFlag
	{
		None = 0,

		Summoner = 1 << 0,
		GuardTower = 1 << 1,
		Champion = 1 << 2,
		MinionSmall = 1 << 3,
		MinionMedium = 1 << 4,
		MinionLarge = 1 << 5,
		Building = 1 << 6,
		/// <summary>
		/// All covers only bits 0 to 6 (value 127); it leaves out Team and Castle through
		/// EnemyCastle.
		/// </summary>
		All = Summoner | GuardTower | Champion | MinionSmall | MinionMedium | MinionLarge | Building,

		Team = 1 << 23,

		/// <summary>
		/// MinionAll is 8 | 16 | 32 = 56, and ChampionAndMinion adds Champion (4) for 60.
		/// </summary>
		MinionAll = MinionSmall | MinionMedium | MinionLarge,
		ChampionAndMinion = Champion | MinionAll,
		RespawnableUnitAll = Champion | MinionAll | Building,
		HonorBuilding = Summoner | GuardTower,
		SiegeTargetable = Summoner | GuardTower | Building,

		Castle = 1 << 8,
		Archer = 1 << 9,
		Hero = 1 << 10,
		Captain = 1 << 11,
		Enemy = 1 << 12,
		EnemyBoss = 1 << 13,
		Tower = 1 << 14,
		Guard = 1 << 15,
		EnemyArcher = 1 << 16,
		EnemyCastle = 1 << 17,

		/// <summary>
		/// Targetable is 256 | 4096 | 8192 | 131072 = 143616. Among the single-bit members, (type
		/// &amp; Targetable) != 0 holds only for Castle, Enemy, EnemyBoss and EnemyCastle.
		/// </summary>
		Targetable = Castle | Enemy | EnemyBoss | EnemyCastle,
	}


	/// <summary>
	/// These race bit values match UnitRaceTypeFlag member for member, but this enum has no
	/// [Flags].
	/// </summary>
	public enum UnitRaceType
	{
		None = 0,

		Skeleton = 1 << 0,
		Undead = 1 << 1,
		Elemental = 1 << 2,
		Beast = 1 << 3,
		Demon = 1 << 4,
		Human = 1 << 5,
		Totem = 1 << 6,
	}

	[Flags]
	public enum UnitRaceTypeFlag
	{
		None = 0,

		Skeleton = 1 << 0,
		Undead = 1 << 1,
		Elemental = 1 << 2,
		Beast = 1 << 3,
		Demon = 1 << 4,
		Human = 1 << 5,
		Totem = 1 << 6,
		/// <summary>
		/// All is 0xFFFFFF, which is bits 0 to 23, far wider than the seven races in bits 0 to 6. A
		/// combined race value equals All under == only if all 24 bits are set.
		/// </summary>
		All = 0xFFFFFF,
	}

	/// <summary>
	/// This enum repeats the bit 8 to 17 members of UnitObjectTypeFlag with the same values, so
	/// casting between the two keeps meaning. It has no zero member, so an empty selection has no
	/// name.
	/// </summary>
	[Flags]
	public enum UnitObjectTypeFlagForSkillEditor
	{
		Castle = 1 << 8,
		Archer = 1 << 9,
		Hero = 1 << 10,
		Captain = 1 << 11,
		Enemy = 1 << 12,
		EnemyBoss = 1 << 13,
		Tower = 1 << 14,
		Guard = 1 << 15,
		EnemyArcher = 1 << 16,
		EnemyCastle = 1 << 17,
	}

	[Flags]
	public enum UnitRaceTypeFlagForSkillEditor
	{
		None = 0,

		Skeleton = 1 << 0,
		Undead = 1 << 1,
		Elemental = 1 << 2,
		Beast = 1 << 3,
		Demon = 1 << 4,
		Human = 1 << 5,
		Totem = 1 << 6,
	}


	/// <summary>
	/// Bits 0 to 17 are each used once, so any mix of these shader states fits in one int without
	/// overlap.
	/// </summary>
	[Flags]
	public enum ShaderTypeFlag
	{
		None = 0,

		SpawnReady = 1 << 0,
		Default = 1 << 1,
		ActiveSkill = 1 << 2,
		SpawnSkill = 1 << 3,

		InActivate = 1 << 4,

		Frozen = 1 << 5,
		Stoned = 1 << 6,
		PowerUp = 1 << 7,
		Cold = 1 << 8,
		Decay = 1 << 9,
		Poisoning = 1 << 10,
		Immortal = 1 << 11,
		Invincible = 1 << 12,

		Hidden = 1 << 13,

		Targeted = 1 << 14,
		Hit = 1 << 15,
		Paused = 1 << 16,
		Dead = 1 << 17,
	}

	// These flags are used for buffSystem
	public enum ShaderTypeFlagForBuffSystem
	{
		None = 0,

		/// <summary>
		/// The bit layout here differs from ShaderTypeFlag's: Decay is 1 here but 1 &lt;&lt; 9
		/// (512) there. Values must therefore be mapped name by name, not cast. Without [Flags],
		/// ToString on a combination prints a number.
		/// </summary>
		Decay = 1 << 0,
		Poisoning = 1 << 1,
		Cold = 1 << 2,
		PowerUp = 1 << 3,
	}


	[Flags]
	public enum UnitCounterTypeFlag
	{
		None = 0,

		Token = 1 << 0,
		Small = 1 << 1,
		Medium = 1 << 2,
		Large = 1 << 3,
		AreaDamage = 1 << 4,
		SlowAttack = 1 << 5,
		Siege = 1 << 6,
		CcAttack = 1 << 7
	}

	[Flags]
	public enum UnitFunctionTypeFlag
	{
		None = 0,

		Snowball = 1 << 0,
		DefenceOnly = 1 << 1,
		DefencePrefer = 1 << 2,
		Opening = 1 << 3,
		Siege = 1 << 4,
		Support = 1 << 5,
		Aggressive = 1 << 6,
		Charge = 1 << 7,
		Assault = 1 << 8,
	}

	[Flags]
	public enum TargetSideTypeFlag
	{
		None = 0,

		Enemy = 1 << 0,
		Ally = 1 << 1,

		/// <summary>
		/// All is Enemy | Ally = 3. Opponent is an alias of Enemy (1), so the two compare equal.
		/// </summary>
		All = Enemy | Ally,
		Opponent = Enemy,
	}

	public enum TargetOrderType
	{
		None,

		Distance
	}

	/// <summary>
	/// ObjectType and Side are flag masks, so one spec can cover several unit kinds and both sides
	/// at once, for example Side = All (3).
	/// </summary>
	public interface ITargetingSpec
	{
		UnitObjectTypeFlag ObjectType { get; }
		TargetSideTypeFlag Side { get; }
		TargetingRange Range { get; }
	}

	public enum MAP_TYPE
	{
		NONE,
		NORMAL,
		PLUNDER,
	}

	[Serializable]
	public enum RANK_TYPE
	{
		WAVE,
		SEASON_WAVE,
	}

	[Serializable]
	public enum DECK_TYPE
	{
		NONE = -1,

		HERO = 0,
		TOWER,
		CAPTAIN,
		BUILDING,
		ALTAR,
		ARTIFACT,

		/// <summary>
		/// The real deck types run from 0 to 5, so COUNT is 6 and can size an array indexed by deck
		/// type. NONE is -1 and falls outside that range. BATTLE is an alias of HERO (0).
		/// </summary>
		COUNT,
		BATTLE = HERO,
	}

	public enum SHOP_TAB
	{
		NONE,

		PACKAGE,
		GOLD,
		GEM,
		AUTO_STAGE,
		ITEM_CHEST,
		PLAY_SPEED,
		MEDAL,
		RAID_KEY,
		GACHA,

		/// <summary>
		/// ITEM_GACHA is set to 99, so the values 10 to 98 after GACHA (9) are unused.
		/// </summary>
		ITEM_GACHA = 99,
	}

	/// <summary>
	/// 화폐 타입
	/// </summary>
	public enum CURRENCY
	{
		NONE,

		GOLD,
		PLAYER_EXP,
		MEDAL,
		SKILL_POINT,
		WATCH_AD,
		ITEM_CHEST,
		AUTO_PLAY,
		SPEED_UP,
		ITEM_UPGRADE_STONE,
		RAID_KEY,
		DUNGEON_KEY,
		UNIT_CARD,

		/// <summary>
		/// GEM and CASH jump to 99 and 100, past UNIT_CARD (12). AD is an alias of WATCH_AD (5).
		/// </summary>
		GEM = 99,
		CASH = 100,
		AD = WATCH_AD,
	}

	public enum STAGE_TYPE
	{
		NORMAL,
		CONQUEST,
		RAID,
	}

	/// <summary>
	/// Values are stored in a byte, so they must stay within 0 to 255; the eight members use 0 to
	/// 7.
	/// </summary>
	public enum SkillActionType : byte
	{
		None = 0,

		SpellCard,
		Default,
		Passive,

		Active,
		Spawn,
		GradeUp,

		Booster,
	};

	public enum BaseMoveType
	{
		None = 0,

		Target,
		Position,
		Direction,
		Curve,
		Stop,
	};

	/// <summary>
	/// These are bit values without [Flags]: Actor | Target gives 3, which has no member name.
	/// </summary>
	public enum ParentType
	{
		None = 0,

		Actor = 1 << 0,
		Target = 1 << 1,
	};

	public enum BasePositionType
	{
		None = 0,

		Actor,
		Target,
		Position,
	};

	public enum ColliderBasePositionType
	{
		None = 0,

		CollisionPosition = 1 << 0,
		ColliderBasePosition = 1 << 1,
	};

	public enum ActorDirectionType
	{
		None = 0,

		Forward,
		Backward,

		ToTarget,
		FromTarget,

		TeamForward,
		TeamBackward,

		UserInputPosition,
		UserInputTarget,
	};

	public enum BaseDirectionType
	{
		None = 0,

		Actor,
		Forward,
		TeamForward,

		Target,

		UserInput,
		Inherited,
	};

	public enum CcDirectionType
	{
		None = 0,

		Actor,
		TargetTeamForward,
		TargetTeamBackward,
		TargetTeamOrBackWard,
		ToOtherLine,
		UserInput,
	};

	public enum TimerUpdateType
	{
		Update,
		FixedUpdate,
		IndependentUpdate,
		ServerUpdate
	};

	public enum CastPositionType
	{
		None = 0,

		SpawableArea,
		WholeBattleArea,
		WholeBattleAreaPlusRange,
		RangeFromActor,
	}

	public enum ScaleType
	{
		None = 0,

		Fixed,
		ToActor,
		ToTarget,
		ToPosition,
	}

	public enum MoveStateType
	{
		None,

		Stay,
		TeamFoward,
		Target,
		Fear,
		Charge,
		Retreat,
		Confused,
		ReviseAction,
		Action,
		KnockBack,
		SpawnPosition,
	}

	public enum MovePriority
	{
		None,

		OutOfControl,
		Action,
		Forced
	}

	public enum SceneState
	{
		None,

		SceneReady,
		StageLoading,
		StageReady,
		/// <summary>
		/// InitialState is an alias of None (0), so a default SceneState value equals both.
		/// </summary>
		InitialState = None,
	}

	public enum CameraShakeType
	{
		None,

		Hit,
		Random,
	}

	public enum AttackObjectType
	{
		None = 0,

		Box,
		Sphere,
		Chain,
		Infinity,
	}

	public enum HitCategory
	{
		None = 0,

		DefaultAttack = 1 << 0,
		IgnorableSkill = 1 << 1,
	}

	public enum DamageType
	{
		None,

		Physical,
		Magical,
		Fixed,
	}

	public enum DamagePercentType
	{
		None,
		DamagePercentOfMaxHp,
		DamagePercentOfCurrentHp,
		DamagePercentOfLostHp,
	}

	public enum HealType
	{
		None = 0,

		Amount,
		Percent
	}

	public enum CollisionTargetType
	{
		None,

		MapOnly,
		UnitOnly,

		DestroyOnMap,
	}

	public enum RecoverType
	{
		None = 0,

		Heal,
		RemoveHarmfulAndBenificial,
	}

	public enum TriggerEventType : byte
	{
		None,
		Update,
		DamageByDefaultAttack,
		KillTarget,
		Dead
	}

	public enum ResourceLoadType
	{
		None,

		AssetBundle,
		AssetBundleEach,
		AssetDatabase,
		Resources
	}

	public enum ResourceCategoryType
	{
		None,

		Effect,
		Character,
		Map,
		AttackObject,
		MiniStatusUi,

		Audio,
		AudioSfx,

		/// <summary>
		/// IconShop is pinned to 8, which is also the next implicit value after AudioSfx (7). A
		/// member inserted above it would also take 8 and share IconShop's value.
		/// </summary>
		IconShop = 8,
		IconCommon,
		IconGuild,
		IconMap,
		IconNationalFlag,
		IconPlayer,
		IconReward,
		IconRune,
		IconSpell,
		IconUltimateSpell,
		IconTier,
		IconUnit,
		IconActiveSkill,
		IconPassiveSkill,
	}

	public enum BuffStackDownType
	{
		None,

		Immediate,
		PerTick,
		PerDefaultAttack,
		PerDamage
	}

	public enum BuffCategory
	{
		None,

		Normal,
		ShieldHp,
		IgnoreDefaultAttack,
		IgnoreSkill,
		FreeSpell,
	}

	public enum GameResult
	{
		None,

		Victory,
		Draw,
		Defeat,
		Abort,
		Disconnected
	}

	public enum HpTextUpdateType
	{
		None = 0,

		Heal,
		DefaultHit,
		PhysicalSkillHit,
		MagicalSkillHit,
		FixedSkillHit,
		CriticalPhysicalSkillHit,
		CriticalMagicalSkillHit,
		CriticalFixedSkillHit,
	}

	public enum ChangeChampionExpType
	{
		AddExp,
		ClearExp,
		LevelUpWithNoExp,
		LevelUpWithExpPercent
	}

	public enum BUY_TYPE
	{
		NORMAL,
		DAILY,
		ACCOUNT,
		/// <summary>
		/// NONE and NOT_BUY both alias NORMAL (0), so the three names cannot be told apart once
		/// stored as a number.
		/// </summary>
		NONE = NORMAL,
		NOT_BUY = NORMAL,
	}

	public enum CONDITION_TYPE
	{
		NONE,

		PLAYER_LEVEL,
		STAGE_PROGRESS,
	}

	public enum EQUIP_TYPE
	{
		NONE,

		ACCESSARY,
		BOW,
		GUN,
		SWORD,
		STAFF,
	}

	public enum EQUIP_GRADE
	{
		NONE,

		COMMON,
		UNCOMMON,
		RARE,
		EPIC,
		LEGEND,
		MYSTIC,
	}

	public enum STORAGE_LEVELUP_ERROR
	{
		MAX_LEVEL,
		CAPACITY_LIMIT,
		/// <summary>
		/// NONE aliases MAX_LEVEL (0), so a default value of this enum reads as MAX_LEVEL too.
		/// </summary>
		NONE = MAX_LEVEL,
	}

	public enum EQUIP_ERROR
	{
		UNKNOWN,

		EQUIP_TYPE,
	}

	public enum QUEST_TYPE
	{
		KILL_MONSTER,
		KILL_BOSS_MONSTER,
		CLEAR_WAVE,
	}

	public enum REWARD_TYPE
	{
		CURRENCY,
		EQUIP_ITEM,
		TREASURE,
		SHOP_GOLD,
		UNIT_CARD,
	}


	public enum ERROR_GUILD_CREATE
	{
		/// <summary>
		/// UNKNOWN is 0 here and in each ERROR_GUILD_ enum below, so an unset error value reads as
		/// UNKNOWN.
		/// </summary>
		UNKNOWN,
		NOT_ENOUGH_WAVE,    //final clear wave
		NOT_ENOUGH_MONEY,    //wanted amount during creation period
		ALREADY_IN_GUILD,
		DUPLICATE_GUILD_NAME,
		INVALID_NAME,
	}

	public enum ERROR_GUILD_JOIN
	{
		UNKNOWN,
		NOT_ENOUGH_WAVE,    //personal wave
		ALREADY_IN_GUILD,
		NO_SUCH_GUILD,
		PASSWORD_NOT_MATCHED,
		GUILD_MEMBER_FULL,
	}

	public enum ERROR_GUILD_EXIT
	{
		UNKNOWN,
		NOT_GUILD_MEMBER,
		NO_SUCH_GUILD,
		// guildmaster cannot exit from his own guild
		GUILD_MASTER_CANNOT_EXIT_GUILD,
	}

	public enum ERROR_GUILD_KICK
	{
		UNKNOWN,
		NOT_GUILD_MEMBER,
		TARGET_NOT_GUILD_MEMBER,
		TARGET_NOT_SAME_GUILD_MEMBER,
		NO_SUCH_GUILD,
		NOT_GUILD_MASTER,
	}

	public enum ERROR_GUILD_INFO
	{
		UNKNOWN,
		NOT_GUILD_MEMBER,
		NO_SUCH_GUILD,
		NO_GUILD_MEMBER,
		INVALID_NAME,
	}

	public enum ERROR_GUILD_PROMOTE
	{
		UNKNOWN,
		NOT_GUILD_MEMBER,
		TARGET_NOT_GUILD_MEMBER,
		TARGET_NOT_SAME_GUILD_MEMBER,
		NO_SUCH_GUILD,
		NOT_GUILD_MASTER,
	}

	public enum ERROR_GUILD_CHANGE_INFO
	{
		UNKNOWN,
		NO_UPDATE,
		NOT_GUILD_MEMBER,
		NO_SUCH_GUILD,
		NOT_GUILD_MASTER,
	}

	public enum ERROR_GUILD_RANK
	{
		UNKNOWN,
		NOT_GUILD_MEMBER,
	}

}
