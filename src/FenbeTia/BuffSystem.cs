/*
 * Tracks the timed buffs and debuffs on one unit. Repeat applications with the same name stack
 * onto one entry, and the stacks are turned into status data for the caller's callbacks. AddBuff
 * and AddDebuff create or refresh a BuffData entry, which owns its stacks, expiry tick, periodic
 * actions, shader change and spawned effects. Each fixed update ticks every entry. An entry whose
 * stacks reach zero only queues its description, and the system removes queued names after the
 * loop so the maps and lists are not changed while being walked. Buffs with a category other than
 * None or Normal also keep a pooled amount that TryUsingCategoryData drains, removing the buff
 * once it is spent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace FenbeTia
{
	public class BuffSystem
	{
		protected NUnitObject Target;
		protected Action<BehaviourDescBuff, StatusData[]> OnDebuffAdded;
		/// <summary>
		/// Called by RemoveBuff with the removed buff's description and the status category it was
		/// added with; unlike BuffData.OnBuffRemoved, which only queues expiry.
		/// </summary>
		protected Action<BehaviourDescBuff, StatusSystem.Category> OnBuffRemoved;
		protected Action<BehaviourDescBuff> OnDebuffRemoved;

		/// <summary>
		/// One BuffData per name, so reapplying a buff of the same name stacks onto the existing
		/// entry instead of adding another.
		/// </summary>
		protected IDictionary<string, BuffData> NameToBuffMap = new Dictionary<string, BuffData>();
		/// <summary>
		/// Holds the same entries as NameToBuffMap in insertion order, for index loops in
		/// OnFixedUpdate and OnDefaultAttack_op; AddBuff and RemoveBuffInternal update both
		/// together.
		/// </summary>
		protected List<BuffData> NameToBuffList = new List<BuffData>();
		protected IDictionary<string, BuffData> NameToDebuffMap = new Dictionary<string, BuffData>();
		protected List<BuffData> NameToDebuffList = new List<BuffData>();

		/// <summary>
		/// Descriptions whose stacks hit zero during a pass, drained by RemoveExpiredBuffData once
		/// the pass ends.
		/// </summary>
		protected readonly IList<BehaviourDescBuff> ExpiredBuffData = new List<BehaviourDescBuff>();
		protected readonly IList<BehaviourDescBuff> ExpiredDebuffData = new List<BehaviourDescBuff>();
		/// <summary>
		/// Category entries drained to zero inside TryUsingCategoryData, collected so their buffs
		/// are removed only after the drain loop finishes.
		/// </summary>
		protected readonly IList<CategoryData> ExpiredCategoryData = new List<CategoryData>();
		/// <summary>
		/// Per category, one CategoryData per buff name carrying that buff's remaining pooled
		/// amount; ShieldHp and FreeSpellCount sum these lists.
		/// </summary>
		protected IDictionary<BuffCategory, IList<CategoryData>> CategoryToDataMap = new Dictionary<BuffCategory, IList<CategoryData>>(BuffCategoryComparer.Instance);

		/// <summary>
		/// One applied buff or debuff on Target; its duration, action and stack-down counters are
		/// tick values compared against NGameController.GameControlTick.
		/// </summary>
		protected class BuffData
		{
			public StatusSystem.Category StatusCategory;
			public BehaviourDescBuff Description;

			public NUnitObject Source;
			public NUnitObject Target;
			/// <summary>
			/// Set only for buffs, to OnBuffDataRemoved; StackDown calls it when the stacks reach
			/// zero.
			/// </summary>
			public Action<BehaviourDescBuff> OnBuffRemoved;
			/// <summary>
			/// Set only for debuffs, to OnDebuffDataRemoved.
			/// </summary>
			public Action<BehaviourDescBuff> OnDebuffRemoved;

			public SkillActionType ActionType;
			public int SpellCardId;

			/// <summary>
			/// Refreshed on every StackUp; Active stays true until GameControlTick reaches it.
			/// </summary>
			private int _durationTickCount;
			/// <summary>
			/// Next tick for periodic actions; zero when the description has no positive
			/// ActionTickSeconds, and then no periodic actions run.
			/// </summary>
			private int _actionTickCount;
			/// <summary>
			/// Zero until the first expired update of a PerTick entry sets it; afterwards it holds
			/// the tick of the next single-stack drop.
			/// </summary>
			private int _stackDownTickCount;
			/// <summary>
			/// Spawned effects, kept so HideEffects can despawn them when the entry is cleared.
			/// </summary>
			private readonly IList<Transform> _effectTfs = new List<Transform>();

			public bool HaveActionsOnDefaultAttack => Description != null && Description.ActionDescriptionOnDefaultAttack != null;
			public bool IsOnReceiveDefaultAttack => Description != null && Description.IsOnReceiveDefaultAttack;

			public int StackCount { get; protected set; }
			/// <summary>
			/// True while stacks remain and the duration tick is not reached; an inactive entry
			/// with stacks left is still being stacked down by OnFixedUpdate.
			/// </summary>
			public bool Active => StackCount > 0 && NGameController.GameControlTick < _durationTickCount;
			/// <summary>
			/// Equal to StackCount after each StackUp; passed to actions and used to scale status
			/// data.
			/// </summary>
			public int BuffActionMultiplier { get; protected set; }
			public float? StatusDataOnBuffActionTime { get; protected set; }

			public float? StatusDataOnBuffActionTimeOnDefaultAttack { get; protected set; }

			/// <summary>
			/// Adds one stack, capped at Description.MaximumStackCount, and refreshes the duration
			/// from the actor's level, so reapplying both stacks and extends. On the first stack it
			/// resets the tick counters, applies the shader and runs the per-tick actions once
			/// immediately. Status snapshots are recomputed from the actor on every call and read
			/// later by every action. Example: maximum 3, applied four times: stacks go 1, 2, 3, 3
			/// and BuffActionMultiplier ends at 3.
			/// </summary>
			public void StackUp(BehaviourDescBuff desc, NUnitObject actor)
			{
				bool isFirstStack = StackCount == 0;
				if (isFirstStack)
				{
					_actionTickCount = 0;
					_stackDownTickCount = 0;
					if (Description.ActionTickSeconds > 0f)
					{
						_actionTickCount = NGameController.GetGameControlTick(Description.ActionTickSeconds);
					}
					if (Description.ShaderType != ShaderTypeFlagForBuffSystem.None)
					{
						Target.ShaderSystem.TryChangeShader(Description.ShaderType);
					}

				}

				EffectDescription[] effectDescriptions = desc.EffectDescriptions;
				if (effectDescriptions != null)
				{
					SkillSystem.Argument arg = new SkillSystem.Argument
					{
						Actor = Target,
						Targets = new[] { Target },
						StatusDataOnBuffActionTime = StatusDataOnBuffActionTime,
						BuffActionMultiplier = BuffActionMultiplier,
						SkillActionType = ActionType,
						SpellCardId = SpellCardId
					};
					int length = effectDescriptions.Length;
					for (int i = 0; i < length; i++)
					{
						EffectDescription effectDescription = effectDescriptions[i];
						if (effectDescription == null)
						{
							continue;
						}
						// Repeat stacks show an effect only when the description opts in; the
						// first stack shows every valid one.
						if (!isFirstStack && !effectDescription.ShowEffectEveryRepeatedBehaviour)
						{
							continue;
						}
						if (Target == null || !NEffectComponent.IsValidEffectDescription(effectDescription, arg.Actor, Target))
						{
							continue;
						}
						SceneBase.ReqStartCoroutine(ProcessShowEffect(effectDescription, arg, Target));
					}
				}

				// At the cap the call still refreshes duration and snapshots without adding a
				// stack.
				if (StackCount < Description.MaximumStackCount)
				{
					StackCount++;
				}

				if (desc.ActionStatusFactors != null)
				{
					StatusDataOnBuffActionTime = actor.CalculateStatusDataWithStatusFactors(0f, desc.ActionStatusFactors);
				}

				if(desc.ActionStatusFactorsOnDefaultAttack != null) 
                {
					StatusDataOnBuffActionTimeOnDefaultAttack = actor.CalculateStatusDataWithStatusFactors(0f, desc.ActionStatusFactorsOnDefaultAttack);
				}
				BuffActionMultiplier = StackCount;

				_durationTickCount = NGameController.GetGameControlTick(Description.GetDurationSeconds(actor.UnitLevel));

				// Placed after the increment so the StackCount guard in
				// TryExecutingBuffActionsPerTick sees the new stack.
				if (isFirstStack)
				{
					TryExecutingBuffActionsPerTick();
				}
			}

			/// <summary>
			/// Drops one stack, or all when all is true. Reaching zero removes the shader and fires
			/// the removal callback picked by description type; the entry stays in the owning maps
			/// until that callback's queue is drained.
			/// </summary>
			protected void StackDown(bool all = false)
			{
				if (StackCount == 0)
				{
					return;
				}
				int currentStack = StackCount;
				StackCount -= all ? StackCount : 1;
				if (StackCount == 0)
				{
					if (currentStack != 0 && Description.ShaderType != ShaderTypeFlagForBuffSystem.None)
					{
						Target.ShaderSystem.TryRemoveShader(Description.ShaderType);
					}
					if (Description is BehaviourDescDebuff)
					{
						OnDebuffRemoved?.Invoke(Description);
					}
					else
					{
						OnBuffRemoved?.Invoke(Description);
					}
				}
			}

			/// <summary>
			/// Lets one trigger drop a stack only from entries whose description uses that
			/// stack-down type.
			/// </summary>
			public void StackDownWithStackDownType(BuffStackDownType stackDownType)
			{
				if (Description.StackDownType != stackDownType)
				{
					return;
				}
				StackDown();
			}

			/// <summary>
			/// Clears all stacks and effects directly instead of through StackDown, so no expiry
			/// callback fires and the entry is not queued again during removal. The shader is
			/// removed only when stacks remained, matching the single TryChangeShader made on the
			/// first stack. Returns false without changes for a not-removable description unless
			/// includeNotRemovable is set.
			/// </summary>
			public bool RemoveBuffData(bool includeNotRemovable)
			{
				if (!includeNotRemovable && Description.IsNotRemovable)
				{
					return false;
				}
				if (StackCount != 0 && Description.ShaderType != ShaderTypeFlagForBuffSystem.None)
				{
					Target.ShaderSystem.TryRemoveShader(Description.ShaderType);
				}
				StackCount = 0;
				HideEffects();

				return true;
			}

			public void HideEffects()
			{
				int count = _effectTfs.Count;
				for (int i = 0; i < count; i++)
				{
					Transform effectTf = _effectTfs[i];
					NEffectComponent effectComp = effectTf.GetComponent<NEffectComponent>();
					if (effectComp != null)
						effectComp.Despawn();
					else
						NPoolManager.DespawnEffect(effectTf);
				}
				_effectTfs.Clear();
			}

			/// <summary>
			/// While active, runs periodic actions each time GameControlTick reaches the action
			/// tick, then schedules the next. Once the duration passes, a PerTick description loses
			/// one stack per StackDownTickSeconds; the first expired update only schedules the
			/// drop, so a 3-stack entry lasts three intervals past expiry. Any other stack-down
			/// type drops every stack on the first expired update.
			/// </summary>
			public void OnFixedUpdate()
			{
				if (StackCount == 0)
				{
					return;
				}
				if (Active)
				{
					if (_actionTickCount > 0)
					{
						if (NGameController.GameControlTick >= _actionTickCount)
						{
							_actionTickCount = NGameController.GetGameControlTick(Description.ActionTickSeconds);
							TryExecutingBuffActionsPerTick();
						}
					}
				}
				else
				{
					if (Description.StackDownType == BuffStackDownType.PerTick)
					{
						if (_stackDownTickCount == 0)
						{
							_stackDownTickCount = NGameController.GetGameControlTick(Description.StackDownTickSeconds);
						}
						else if (NGameController.GameControlTick >= _stackDownTickCount)
						{
							StackDown();
							if (StackCount > 0)
							{
								_stackDownTickCount = NGameController.GetGameControlTick(Description.StackDownTickSeconds);
							}
						}
					}
					else
					{
						StackDown(true);
					}
				}
			}

			/// <summary>
			/// Runs the periodic actions with the buffed unit as actor and sole target, one
			/// coroutine per behaviour, using the snapshot and multiplier from the last StackUp.
			/// Skipped when no stacks remain or the unit is dead or despawned.
			/// </summary>
			protected void TryExecutingBuffActionsPerTick()
			{
				if (StackCount <= 0 || Target.IsDeadOrDespawned)
				{
					return;
				}
				if (Description.ActionDescription == null)
				{
					return;
				}
				NUnitObject buffActor = Target;
				IList<NUnitObject> buffTargets = new List<NUnitObject>
				{
					Target
				};
				SkillSystem.Argument args = new SkillSystem.Argument
				{
					Actor = buffActor,
					Targets = buffTargets,
					StatusDataOnBuffActionTime = StatusDataOnBuffActionTime,
					BuffActionMultiplier = BuffActionMultiplier,
					SkillActionType = ActionType,
					SpellCardId = SpellCardId
				};
				int length = Description.ActionDescription.BehaviourDescriptions.Length;
				for (int i = 0; i < length; i++)
				{
					BehaviourDescription desc = Description.ActionDescription.BehaviourDescriptions[i];
					SceneBase.ReqStartCoroutine(BehaviourDescriptionExtension.GetActionBehaviour(desc).ProcessExecute(desc, args));
				}
			}

			/// <summary>
			/// Runs the default-attack actions with the buffed unit as actor and the given unit as
			/// the only target, using the default-attack snapshot taken at StackUp.
			/// </summary>
			public void TryExecutingBuffActionsOnDefaultAttack(NUnitObject target)
			{
				if (StackCount <= 0 || Target.IsDeadOrDespawned)
				{
					return;
				}
				if (Description.ActionDescriptionOnDefaultAttack == null)
				{
					return;
				}
				NUnitObject buffActor = Target;
				SkillSystem.Argument args = new SkillSystem.Argument
				{
					Actor = buffActor,
					Targets = new[] { target },
					StatusDataOnBuffActionTime = StatusDataOnBuffActionTimeOnDefaultAttack,
					BuffActionMultiplier = BuffActionMultiplier,
					SkillActionType = ActionType,
					SpellCardId = SpellCardId
				};
				int length = Description.ActionDescriptionOnDefaultAttack.BehaviourDescriptions.Length;
				for (int i = 0; i < length; i++)
				{
					BehaviourDescription desc = Description.ActionDescriptionOnDefaultAttack.BehaviourDescriptions[i];
					SceneBase.ReqStartCoroutine(BehaviourDescriptionExtension.GetActionBehaviour(desc).ProcessExecute(desc, args));
				}
			}

			/// <summary>
			/// Spawns the effect from the pool, records its transform so HideEffects can reach it,
			/// waits the delay scaled by the attack speed multiplier, then binds an
			/// NEffectComponent to the target. If the target died meanwhile, the effect is
			/// untracked and despawned instead.
			/// </summary>
			private IEnumerator ProcessShowEffect(EffectDescription desc, SkillSystem.Argument arg, NUnitObject target)
			{
				Transform tf = null;
				yield return SceneBase.ReqStartCoroutine(NPoolManager.ProcessSpawnEffect(desc.Path, delegate (Transform rhs)
				{
					tf = rhs;
				}, true));

				_effectTfs.Add(tf);

				if (desc.DelaySeconds > 0f)
				{
					float delaySeconds = desc.DelaySeconds * arg.AttackSpeedMultiplier;
					yield return NGameController.ProcessWaitSeconds(delaySeconds);
				}

				// A HideEffects during the delay has already returned the effect to the pool.
				if (!_effectTfs.Contains(tf))
					yield break;

				if (target.IsDeadOrDespawned)
				{
					_effectTfs.Remove(tf);
					NPoolManager.DespawnEffect(tf);
					yield break;
				}

				// The spawned object may lack the component, so one is added on first use.
				NEffectComponent effectComponent = tf.GetComponent<NEffectComponent>() ?? tf.gameObject.AddComponent<NEffectComponent>();
				effectComponent.Init(desc, arg.Actor, arg.SkillActionType, target, arg.Position, arg.Direction);
			}
		}

		/// <summary>
		/// One buff's share of a category pool; Name is the buff removed once Amount is drained to
		/// zero.
		/// </summary>
		protected class CategoryData
		{
			public string Name;
			public float Amount;
		}

		/// <summary>
		/// Target owns every entry; onDebuffAdded receives each debuff's computed status data, and
		/// the removal callbacks fire when RemoveBuff or RemoveDebuff takes an entry out.
		/// </summary>
		public BuffSystem(NUnitObject target, Action<BehaviourDescBuff, StatusData[]> onDebuffAdded, Action<BehaviourDescBuff, StatusSystem.Category> onBuffRemoved, Action<BehaviourDescBuff> onDebuffRemoved)
		{
			Target = target;
			OnDebuffAdded = onDebuffAdded;
			OnBuffRemoved = onBuffRemoved;
			OnDebuffRemoved = onDebuffRemoved;
		}

		/// <summary>
		/// Zero when no shield buff was ever added; a list emptied by removals also sums to zero.
		/// </summary>
		public float ShieldHp => CategoryToDataMap.ContainsKey(BuffCategory.ShieldHp) ? CategoryToDataMap[BuffCategory.ShieldHp].Sum((CategoryData d) => d.Amount) : 0f;
		public float FreeSpellCount => CategoryToDataMap.ContainsKey(BuffCategory.FreeSpell) ? CategoryToDataMap[BuffCategory.FreeSpell].Sum((CategoryData d) => d.Amount) : 0f;
		/// <summary>
		/// True only when some buff in the category still has a positive amount; an empty list left
		/// by removals gives false.
		/// </summary>
		public bool HasBuff(BuffCategory category)
		{
			if (!CategoryToDataMap.TryGetValue(category, out IList<CategoryData> dataList))
			{
				return false;
			}
			return dataList != null && dataList.Any((CategoryData d) => d.Amount > 0f);
		}
		/// <summary>
		/// A buff whose duration has passed but still has stacks counts as absent.
		/// </summary>
		public bool HasBuff(string name)
		{
			return NameToBuffMap.TryGetValue(name, out BuffData data) && data.Active;
		}
		public bool HasDebuff(string name)
		{
			return  NameToDebuffMap.TryGetValue(name, out BuffData data) && data.Active;
		}

		/// <summary>
		/// Creates the entry on first use or points the existing one at the new description, stacks
		/// it, updates its category pool, then passes scaled status data to onBuffAdded. Spell-card
		/// actions add the actor's positive IncreaseSpellAbility to the multiplier. Example: level
		/// value 10, added factor 2, three stacks and ability 0.5 give (10 + 2) × 3 × 1.5 = 54.
		/// statusData stays null when the description has no StatusChangeDatas.
		/// </summary>
		public void AddBuff(BehaviourDescBuff desc, NUnitObject actor, SkillActionType actionType, int spellCardId, Action<BehaviourDescBuff, StatusData[]> onBuffAdded, StatusSystem.Category statusCategory)
		{
			float increaseSpellAbility = actor.IncreaseSpellAbility > 0f && actionType == SkillActionType.SpellCard ? actor.IncreaseSpellAbility : 0f;
			StatusData[] statusData = null;
			if (!NameToBuffMap.TryGetValue(desc.Name, out BuffData data))
			{
				data = new BuffData
				{
					Description = desc,
					Target = Target,
					OnBuffRemoved = OnBuffDataRemoved,
					StatusCategory = statusCategory,
					ActionType = actionType,
					SpellCardId = spellCardId
				};
				NameToBuffList.Add(data);
			}
			else
			{
				// Reapplying keeps the earlier periodic interval by writing it onto the new
				// description object.
				float actionTickSeconds = data.Description.ActionTickSeconds;
				data.Description = desc;
				data.Description.ActionTickSeconds = actionTickSeconds;
			}

			// Checked before the map assignment below, so the model scale changes only when the
			// name is first added, not on each stack.
			if (!NameToBuffMap.ContainsKey(desc.Name) && !desc.ChangeModelScale.NearlyEqual(0f))
			{
				Target.SetModelScaleOnAddBuff(desc.ChangeModelScale);
			}

			// StackUp must run before AddCategoryData, which caps the pool using the new
			// StackCount.
			data.StackUp(data.Description, actor);
			NameToBuffMap[desc.Name] = data;

			AddCategoryData(data, actor, increaseSpellAbility);

			if (desc.StatusChangeDatas != null)
			{
				float addValue = actor.CalculateStatusDataWithStatusLevelFactors(0f, desc.StatusChangeFactors);
				float mulValue = data.BuffActionMultiplier * (1f + increaseSpellAbility);
				statusData = desc.StatusChangeDatas.Select((StatusLevelData s) => StatusData.Create(s.Type, (s.GetLevelValue(actor.UnitLevel) + addValue) * mulValue, s.IsRate)).ToArray();
			}
			if (onBuffAdded != null)
			{
				onBuffAdded(desc, statusData);
			}
		}

		/// <summary>
		/// Finds this buff's entry in the category list by name and adds one application's amount,
		/// truncated to an integer. The total is capped at one application per stack: amount 37.9
		/// truncates to 37, so with two stacks and 60 stored the result is min(60 + 37, 74) = 74.
		/// None and Normal categories keep no pool.
		/// </summary>
		protected void AddCategoryData(BuffData data, NUnitObject actor, float increaseSkillAbility)
		{
			BehaviourDescBuff desc = data.Description;
			if (desc.Category == BuffCategory.None || desc.Category == BuffCategory.Normal)
			{
				return;
			}
			if (!CategoryToDataMap.TryGetValue(desc.Category, out IList<CategoryData> categoryDataList))
			{
				categoryDataList = new List<CategoryData>();
			}
			int i = 0;
			for (; i < categoryDataList.Count; i++)
			{
				CategoryData categoryData = categoryDataList[i];
				if (categoryData.Name == desc.Name)
				{
					break;
				}
			}
			float addAmount = (desc.Amount + actor.CalculateStatusDataWithStatusFactors(0f, desc.AmountStatusFactors)) * (1f + increaseSkillAbility);
			if (i == categoryDataList.Count)
			{
				categoryDataList.Add(new CategoryData
				{
					Name = desc.Name,
					Amount = (int)addAmount
				});
			}
			else
			{
				CategoryData categoryData = categoryDataList[i];
				categoryData.Amount = Math.Min(categoryData.Amount + (int)addAmount, (int)addAmount * data.StackCount);
				categoryDataList[i] = categoryData;
			}
			// Storing the list back is what registers it the first time, when it was created
			// above.
			CategoryToDataMap[desc.Category] = categoryDataList;
		}

		/// <summary>
		/// Same flow as AddBuff, but keeps no category pool or status category and reports through
		/// the OnDebuffAdded given at construction.
		/// </summary>
		public void AddDebuff(BehaviourDescBuff desc, NUnitObject actor, SkillActionType actionType, int spellCardId)
		{
			float increaseSpellAbility = actor.IncreaseSpellAbility > 0f && actionType == SkillActionType.SpellCard ? actor.IncreaseSpellAbility : 0f;
			StatusData[] statusData = null;
			if (!NameToDebuffMap.TryGetValue(desc.Name, out BuffData data))
			{
				data = new BuffData
				{
					Description = desc,
					Target = Target,
					OnDebuffRemoved = OnDebuffDataRemoved,
					ActionType = actionType,
					SpellCardId = spellCardId
				};
				NameToDebuffList.Add(data);
			}
			else
			{
				float actionTickSeconds = data.Description.ActionTickSeconds;
				data.Description = desc;
				data.Description.ActionTickSeconds = actionTickSeconds;
			}

			if (!NameToDebuffMap.ContainsKey(desc.Name) && !desc.ChangeModelScale.NearlyEqual(0f))
			{
				Target.SetModelScaleOnAddBuff(desc.ChangeModelScale);
			}

			data.StackUp(desc, actor);
			NameToDebuffMap[desc.Name] = data;

			if (desc.StatusChangeDatas != null)
			{
				float addValue = actor.CalculateStatusDataWithStatusLevelFactors(0f, desc.StatusChangeFactors);
				float mulValue = data.BuffActionMultiplier * (1f + increaseSpellAbility);
				statusData = desc.StatusChangeDatas.Select((StatusLevelData sd) => StatusData.Create(sd.Type, (sd.GetLevelValue(actor.UnitLevel) + addValue) * mulValue, sd.IsRate)).ToArray();
			}
			if (OnDebuffAdded != null)
			{
				OnDebuffAdded(desc, statusData);
			}
		}

		/// <summary>
		/// Only buffs are stacked down here. Entries reaching zero are queued in the loop and
		/// removed after it, because removal edits NameToBuffMap.
		/// </summary>
		public void StackDownWithStackDownType(BuffStackDownType stackDownType)
		{
			foreach (BuffData data in NameToBuffMap.Values)
			{
				data.StackDownWithStackDownType(stackDownType);
			}
			RemoveExpiredBuffData();
		}

		public void RemoveAllBuffs(bool includeNotRemovable)
		{
			// ToList copies the values because RemoveBuff removes from the map being enumerated.
			foreach (BuffData data in NameToBuffMap.Values.ToList())
			{
				RemoveBuff(data.Description.Name, includeNotRemovable);
			}
		}

		/// <summary>
		/// The not-removable check runs before RemoveBuffInternal so a protected buff keeps its
		/// maps, pool entry and model scale. Otherwise the entry leaves every container, its stacks
		/// and effects are cleared and OnBuffRemoved fires. Unknown names are ignored.
		/// </summary>
		public void RemoveBuff(string buffName, bool includeNotRemovable)
		{
			if (!includeNotRemovable && NameToBuffMap.TryGetValue(buffName, out BuffData existing) && existing.Description.IsNotRemovable)
			{
				return;
			}
			if (!RemoveBuffInternal(buffName, out BuffData data))
			{
				return;
			}
			if (data.RemoveBuffData(includeNotRemovable) && OnBuffRemoved != null)
			{
				OnBuffRemoved(data.Description, data.StatusCategory);
			}
		}

		/// <summary>
		/// Undoes what AddBuff set up: model scale, category pool entry, list and map; returns
		/// false when the name is absent.
		/// </summary>
		protected bool RemoveBuffInternal(string buffName, out BuffData data)
		{
			if (!NameToBuffMap.TryGetValue(buffName, out data))
			{
				return false;
			}

			BehaviourDescBuff desc = data.Description;
			if (!desc.ChangeModelScale.NearlyEqual(0f))
			{
				Target.SetModelScaleOnRemoveBuff(desc.ChangeModelScale);
			}
			RemoveCategoryData(desc);
			NameToBuffList.Remove(data);
			return NameToBuffMap.Remove(buffName);
		}

		protected void RemoveCategoryData(BehaviourDescBuff desc)
		{
			if (desc.Category == BuffCategory.None || desc.Category == BuffCategory.Normal)
			{
				return;
			}
			IList<CategoryData> categoryDataList = CategoryToDataMap[desc.Category];
			for (int i = 0; i < categoryDataList.Count; i++)
			{
				if (categoryDataList[i].Name == desc.Name)
				{
					categoryDataList.RemoveAt(i);
					break;
				}
			}
			CategoryToDataMap[desc.Category] = categoryDataList;
		}

		protected void OnBuffDataRemoved(BehaviourDescBuff desc)
		{
			ExpiredBuffData.Add(desc);
		}

		/// <summary>
		/// Called after each pass over buffs; includeNotRemovable is true so expiry removes even
		/// buffs RemoveBuff would otherwise keep.
		/// </summary>
		protected void RemoveExpiredBuffData()
		{
			int count = ExpiredBuffData.Count;
			for (int i = 0; i < count; i++)
			{
				RemoveBuff(ExpiredBuffData[i].Name, true);
			}
			ExpiredBuffData.Clear();
		}

		public void RemoveAllDebuffs(bool includeNotRemovable)
		{
			foreach (BuffData data in NameToDebuffMap.Values.ToList())
			{
				RemoveDebuff(data.Description.Name, includeNotRemovable);
			}
		}

		public void RemoveDebuff(string debuffName, bool includeNotRemovable)
		{
			if (!includeNotRemovable && NameToDebuffMap.TryGetValue(debuffName, out BuffData existing) && existing.Description.IsNotRemovable)
			{
				return;
			}
			if (!RemoveDebuffInternal(debuffName, out BuffData data))
			{
				return;
			}
			if (data.RemoveBuffData(includeNotRemovable) && OnDebuffRemoved != null)
			{
				OnDebuffRemoved(data.Description);
			}
		}

		/// <summary>
		/// Same steps as RemoveBuffInternal, except debuffs have no category pool.
		/// </summary>
		protected bool RemoveDebuffInternal(string buffName, out BuffData data)
		{
			if (!NameToDebuffMap.TryGetValue(buffName, out data))
			{
				return false;
			}

			BehaviourDescBuff desc = data.Description;
			if (!desc.ChangeModelScale.NearlyEqual(0f))
			{
				Target.SetModelScaleOnRemoveBuff(desc.ChangeModelScale);
			}
			NameToDebuffList.Remove(data);
			return NameToDebuffMap.Remove(buffName);
		}

		protected void OnDebuffDataRemoved(BehaviourDescBuff desc)
		{
			ExpiredDebuffData.Add(desc);
		}

		protected void RemoveExpiredDebuffData()
		{
			int count = ExpiredDebuffData.Count;
			for (int i = 0; i < count; i++)
			{
				RemoveDebuff(ExpiredDebuffData[i].Name, true);
			}
			ExpiredDebuffData.Clear();
		}

		/// <summary>
		/// Returns the part of a negative diff the shields could not absorb, 0 when fully absorbed;
		/// a non-negative diff comes back unchanged.
		/// </summary>
		public float TryUsingShieldHp(float diff)
		{
			return TryUsingCategoryData(BuffCategory.ShieldHp, diff);
		}

		/// <summary>
		/// Each of these spends one unit of its category and is true only when that unit was fully
		/// covered.
		/// </summary>
		public bool TryIgnoringDefaultAttack()
		{
			return TryUsingCategoryData(BuffCategory.IgnoreDefaultAttack, -1f) == 0f;
		}

		public bool TryIgnoringSkill()
		{
			return TryUsingCategoryData(BuffCategory.IgnoreSkill, -1f) == 0f;
		}

		public bool TryUsingFreeSpell()
		{
			return TryUsingCategoryData(BuffCategory.FreeSpell, -1f) == 0f;
		}

		/// <summary>
		/// Drains a negative diff across the category's entries in list order, skipping empty ones,
		/// and returns what is left. Example: diff -30 over amounts 20 and 50 leaves 0 and 40 and
		/// returns 0; the emptied first entry's buff is then removed. A zero or positive diff, or
		/// an unknown category, returns diff untouched.
		/// </summary>
		protected float TryUsingCategoryData(BuffCategory category, float diff)
		{
			if (diff >= 0f)
			{
				return diff;
			}
			if (!CategoryToDataMap.TryGetValue(category, out IList<CategoryData> dataList))
			{
				return diff;
			}
			for (int i = 0; diff < 0f && i < dataList.Count; i++)
			{
				CategoryData data = dataList[i];
				if (data.Amount == 0f)
				{
					continue;
				}
				float amount = Math.Max(data.Amount + diff, 0f);
				diff = Math.Min(diff + data.Amount, 0f);
				data.Amount = amount;
				dataList[i] = data;
				if (data.Amount == 0f)
				{
					ExpiredCategoryData.Add(data);
				}
			}
			CategoryToDataMap[category] = dataList;
			// Buffs are removed only after the loop because RemoveBuff deletes from this same
			// list.
			int count = ExpiredCategoryData.Count;
			for (int i = 0; i < count; i++)
			{
				RemoveBuff(ExpiredCategoryData[i].Name, true);
			}
			ExpiredCategoryData.Clear();

			return diff;
		}

		/// <summary>
		/// Strips every buff and debuff, not-removable ones included, each firing its removal
		/// callback.
		/// </summary>
		public void OnDead()
		{
			foreach (BuffData data in NameToBuffMap.Values.ToList())
			{
				RemoveBuff(data.Description.Name, true);
			}
			foreach (BuffData data in NameToDebuffMap.Values.ToList())
			{
				RemoveDebuff(data.Description.Name, true);
			}
		}

		/// <summary>
		/// Scans buffs only, running those with default-attack actions whose
		/// IsOnReceiveDefaultAttack matches the flag.
		/// </summary>
		public void OnDefaultAttack(NUnitObject target, bool isOnReceiveDefaultAttack)
		{
			var buffDatas = NameToBuffMap.Values.Where(b => b.HaveActionsOnDefaultAttack && b.IsOnReceiveDefaultAttack == isOnReceiveDefaultAttack);
			foreach(var buffData in buffDatas)
            {
				buffData.TryExecutingBuffActionsOnDefaultAttack(target);
			}
		}

		/// <summary>
		/// Same selection as OnDefaultAttack, walking NameToBuffList by index without a LINQ query
		/// and skipping null slots.
		/// </summary>
		public void OnDefaultAttack_op(NUnitObject target, bool isOnReceiveDefaultAttack)
		{
			int count = NameToBuffList.Count;

			for (int i = 0; i < count; i++)
			{
				var data = NameToBuffList[i];
				if (data == null)
					continue;

				if (data.HaveActionsOnDefaultAttack && data.IsOnReceiveDefaultAttack == isOnReceiveDefaultAttack)
					data.TryExecutingBuffActionsOnDefaultAttack(target);
			}
		}

		/// <summary>
		/// Ticks all buffs, then all debuffs; removal of expired entries waits until after each
		/// loop so the list and its count stay stable while indexing.
		/// </summary>
		public void OnFixedUpdate()
		{
			int count = NameToBuffList.Count();
			for (int i = 0; i < count; i++)
			{
				NameToBuffList[i].OnFixedUpdate();
			}
			RemoveExpiredBuffData();

			count = NameToDebuffList.Count();
			for (int i = 0; i < count; i++)
			{
				NameToDebuffList[i].OnFixedUpdate();
			}
			RemoveExpiredDebuffData();
		}

		/// <summary>
		/// Removes every entry, not-removable ones included.
		/// </summary>
		public void Reset()
		{
			RemoveAllBuffs(true);
			RemoveAllDebuffs(true);
		}
	}
}
