using Newtonsoft.Json;
using System.ComponentModel;

namespace FenbeTia
{
	/// <summary>
	/// 스킬 _기본 데이터
	/// </summary>
	public class SkillDescription
	{
		public int Id;

		/// <summary>
		/// 이름 코드
		/// </summary>
		public string Name;

		/// <summary>
		/// 설명 코드
		/// </summary>
		public string Desc;

		/// <summary>
		/// 초기 쿨타임
		/// </summary>
		public float StartCoolTime;

		/// <summary>
		/// 쿨타임
		/// </summary>
		public float CoolTime;

		/// <summary>
		/// 우선순위
		/// </summary>
		public int Priority;

		/// <summary>
		/// 스킬 캐스트 지정 타입
		/// </summary>
		public CastPositionType CastPositionType;

		/// <summary>
		/// 타겟팅 조건
		/// </summary>
		public TargetingSpecForTrigger TargetingSpecForTrigger;

		/// <summary>
		/// 타겟팅 조건(실제 데미지)
		/// </summary>
		public TargetingSpecForSkillEffect TargetingSpecForSkillEffect;

		/// <summary>
		/// 트리거 조건
		/// </summary>
		public SkillTrigger SkillTrigger;

		/// <summary>
		/// 액션 실행 시, 캐릭터 방향을 유지
		/// </summary>
		[DefaultValue(false)]
		public bool KeepActorDirection;

		/// <summary>
		/// 캐릭터 방향 타입
		/// </summary>
		public ActorDirectionType ActorDirectionType;

		/// <summary>
		/// 액션 연출 정보
		/// </summary>
		public ActionDescription ActionDescription;

		/// <summary>
		/// 타겟팅 정보
		/// </summary>
		[JsonIgnore]
		public TargetDescription TargetDescForTargeting;

		/// <summary>
		/// 단일 타겟팅
		/// </summary>
		[JsonIgnore]
		public bool IsSingleTargeting;

		/// <summary>
		/// 액션이 유닛 소환인 경우
		/// </summary>
		[JsonIgnore]
		public bool IsSpawnSpell;

		/// <summary>
		/// 소환 스펠의 경우 소환할 유닛 ID
		/// </summary>
		[JsonIgnore]
		public int SpawnUnitIdOfSpawnSpell;

		/// <summary>
		/// 소환 스펠의 경우 소환할 유닛의 속성 플래그
		/// </summary>
		[JsonIgnore]
		public UnitFunctionTypeFlag SpawnUnitFunctionTypeFlag;

		/// <summary>
		/// Nested settings are created up front so JSON without those sections still leaves them
		/// non-null. [JsonIgnore] fields are not read from JSON and keep their defaults unless set
		/// after loading.
		/// </summary>
		public SkillDescription()
		{
			TargetingSpecForTrigger = new TargetingSpecForTrigger();
			TargetingSpecForSkillEffect = new TargetingSpecForSkillEffect();
			SkillTrigger = new SkillTrigger();
			ActionDescription = new ActionDescription();
		}
	}

	/// <summary>
	/// 하나의 유닛에 대한 루트 스킬 설정
	/// </summary>
	public class UnitSkillDescription
	{
		/// <summary>
		/// The four sources of a unit's skills. Any of them may be absent.
		/// </summary>
		public SkillDescription SpawnDesc;
		public SkillDescription ActiveDesc;
		public System.Collections.Generic.Dictionary<int, SkillDescription> DefaultDescMap;
		public System.Collections.Generic.Dictionary<int, SkillDescription> PassiveDescMap;

		/// <summary>
		/// 기본 스킬 정보
		/// </summary>
		public UnitSkill GetPrimaryData()
		{
			// Picks the first non-null skill in this order: active, default map, passive map,
			// spawn. Within a map, the first value in enumeration order wins.
			if (ActiveDesc != null)
				return ActiveDesc.GetSkillData();

			if (DefaultDescMap != null)
			{
				foreach (var v in DefaultDescMap.Values)
				{
					if (v != null)
						return v.GetSkillData();
				}
			}

			if (PassiveDescMap != null)
			{
				foreach (var v in PassiveDescMap.Values)
				{
					if (v != null)
						return v.GetSkillData();
				}
			}

			if (SpawnDesc != null)
				return SpawnDesc.GetSkillData();

			return null;
		}

		/// <summary>
		/// 액티브 스킬 정보
		/// </summary>
		public UnitSkill GetActiveData() { return ActiveDesc != null ? ActiveDesc.GetSkillData() : null; }
		/// <summary>
		/// 기본 스킬 정보
		/// </summary>
		public UnitSkill GetDefaultData(int argId = 0) { return GetSkillData(SkillActionType.Default, argId); }
		/// <summary>
		/// 패시브 스킬
		/// </summary>
		public UnitSkill GetPassiveData(int argId = 0) { return GetSkillData(SkillActionType.Passive, argId); }

		/// <summary>
		/// 지정된 유형의 스킬 정보를 반환합니다.
		/// </summary>
		public UnitSkill GetSkillData(SkillActionType argActionType, int argId)
		{
			SkillDescription skillDesc = null;

			switch (argActionType)
			{
				case SkillActionType.Active:
					skillDesc = ActiveDesc;
					break;
				case SkillActionType.Default:
					if (DefaultDescMap != null)
						DefaultDescMap.TryGetValue(argId, out skillDesc);

					break;
				case SkillActionType.Passive:
					if (PassiveDescMap != null)
						PassiveDescMap.TryGetValue(argId, out skillDesc);
					break;
			}

			return skillDesc != null ? skillDesc.GetSkillData() : null;
		}

		/// <summary>
		/// 스킬 정보를 반환합니다.
		/// </summary>
		public SkillDescription GetDescription(string argName)
		{
			// Same order as GetPrimaryData. The first skill whose Name equals the argument by
			// string value wins. Null when none matches.
			if (ActiveDesc != null && ActiveDesc.Name == argName) return ActiveDesc;

			if (DefaultDescMap != null)
			{
				foreach (var v in DefaultDescMap.Values)
				{
					if (v.Name == argName) return v;
				}
			}

			if (PassiveDescMap != null)
			{
				foreach (var v in PassiveDescMap.Values)
				{
					if (v.Name == argName) return v;
				}
			}

			if (SpawnDesc != null && SpawnDesc.Name == argName) return SpawnDesc;

			return null;
		}
	}
}
