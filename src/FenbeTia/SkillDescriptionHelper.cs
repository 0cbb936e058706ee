/*
 * Loads skill descriptions from JSON files named by table id and keeps them in two static caches:
 * one for spell card SkillDescription objects and one for per-unit UnitSkillDescription sets.
 * After deserialization each description is enriched by CacheSkillDescInfo or
 * CacheNewSkillDescInfo, which build TargetDescForTargeting from the trigger and effect targeting
 * specs and record whether the skill spawns a unit. Loading a spawn spell also preloads the
 * spawned unit's description into the unit cache. ClearCache empties both caches so the next Load
 * call rereads the files.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Linq;

namespace FenbeTia
{
    /// <summary>
    /// Spell Card의 필살기니 Skill Effect에 대한 객체를 생성(description json 파일로부터)하는 Helper
    /// description json file에는 시전 시 적용되는 Skill Effect에 대한 정보가 담겨 있다.
    /// </summary>
    public static class SkillDescriptionHelper
    {
        /// <summary>
        /// The prefix is joined directly to the file name, so table id 42 reads
        /// "tables/skilldesc/42.json"; the trailing slash is needed for that join.
        /// </summary>
        private const string SkillDescRootDir = "tables/skilldesc/";

        /// <summary>
        /// Spell card descriptions keyed by table id; a failed load stores null under its id, and
        /// later lookups return that null instead of rereading.
        /// </summary>
        private static readonly Dictionary<int, SkillDescription> _spellCardSkillDescMap = new Dictionary<int, SkillDescription>();
        /// <summary>
        /// Unit description sets keyed by unit table id, written only through
        /// DeserializeUnitSkillDescription, which also stores null when loading fails.
        /// </summary>
        private static readonly Dictionary<int, UnitSkillDescription> _unitSkillDescMap = new Dictionary<int, UnitSkillDescription>();

        /// <summary>
        /// Descriptions already handed to callers are not reset and keep the targeting data
        /// computed when they were loaded.
        /// </summary>
        public static void ClearCache()
        {
            _spellCardSkillDescMap.Clear();
            _unitSkillDescMap.Clear();
        }

        /// <summary>
        /// Both checks test key presence, so an id whose load failed and cached null still reports
        /// as cached.
        /// </summary>
        public static bool IsAlreadyCachingUnit(int unitId) => _unitSkillDescMap.ContainsKey(unitId);
        public static bool IsAlreadyCachingSpell(int spellId) => _spellCardSkillDescMap.ContainsKey(spellId);


        /// <summary>
        /// Returns the cached entry unless bReload is true; otherwise it reads the file again and
        /// overwrites the entry, even with null.
        /// </summary>
        public static SkillDescription LoadSkillDescription(int tableId, bool bReload = false)
        {
            if (bReload == false)
            {
                if (_spellCardSkillDescMap.TryGetValue(tableId, out var output))
                {
                    return output;
                }
            }

            var skillDesc = DeserializeSpellCardSkillDescription(tableId);
            _spellCardSkillDescMap[tableId] = skillDesc;
            return skillDesc;
        }

        public static string GetSkillDescJsonFileName(int tableId)
        {
            return $"{tableId}.json";
        }

        /// <summary>
        /// Reads one spell card description and enriches it; returns null when the file is absent
        /// or does not deserialize.
        /// </summary>
        public static SkillDescription DeserializeSpellCardSkillDescription(int tableId)
        {
            var fileName = GetSkillDescJsonFileName(tableId);
            var skillDesc = DeserializeSkillDescription(fileName);
            if (skillDesc == null)
            {
                return null;
            }

            // The false flag makes single-target skills use a closest-in-range filter from the
            // trigger range. When TargetDescForTargeting is not already set, this call also fills
            // IsSpawnSpell and SpawnUnitIdOfSpawnSpell, so it has to run before the check below.
            CacheSkillDescInfo(skillDesc, false);

            // 구조물 소환 주문이라면 microcache에 query 해놓으면 좋으니까..
            if (skillDesc.IsSpawnSpell == true)
            {
                // Does nothing when that unit id is already cached, including a cached null.
                PreloadUnitSkillDescription(skillDesc.SpawnUnitIdOfSpawnSpell);
            }

            return skillDesc;
        }
        /// <summary>
        /// Loads a unit's whole description set from one file and enriches every part; null or
        /// empty text or a failed deserialization yields null, which the caller then caches.
        /// </summary>
        public static UnitSkillDescription DeserializeUnitSkillDescriptionMap(string skillDescFileNameWithDotJson)
        {
            var path = SkillDescRootDir + skillDescFileNameWithDotJson;
            var jsonData = NResourceManager.LoadFileFromResources(path, true);
            if (string.IsNullOrEmpty(jsonData))
            {
                return null;
            }

            var descMap = JsonHelper.DeserializeObject<UnitSkillDescription>(jsonData, GetJsonDeserializerSettingsIncludeVector3());
            if (descMap == null)
            {
                return null;
            }

            // SpawnDesc and the default entries go through the older CacheSkillDescInfo path,
            // while ActiveDesc and the passive entries use CacheNewSkillDescInfo; both return at
            // once on null, so absent parts are skipped.
            CacheSkillDescInfo(descMap.SpawnDesc, false);
            CacheNewSkillDescInfo(descMap.ActiveDesc);

            if (descMap.DefaultDescMap != null)
            {
                foreach (var pair in descMap.DefaultDescMap.Values)
                {
                    if (pair == null)
                    {
                        continue;
                    }

                    // CoolTime is replaced by the DurationSeconds of the first
                    // BehaviourDescLifeTime in the list; later ones are ignored because of the
                    // break, and without one CoolTime keeps its deserialized value. Example:
                    // behaviours [Move, LifeTime 5, LifeTime 8] give CoolTime 5.
                    if (pair.ActionDescription != null && pair.ActionDescription.BehaviourDescriptions != null)
                    {
                        // 쿨타임만큼 이펙트 표시시 지속시간값으로 설정
                        for (int i = 0, count = pair.ActionDescription.BehaviourDescriptions.Length; i < count; i++)
                        {
                            var behaviourDesc = pair.ActionDescription.BehaviourDescriptions[i] as BehaviourDescLifeTime;
                            if (behaviourDesc != null)
                            {
                                pair.CoolTime = behaviourDesc.DurationSeconds;
                                break;
                            }
                        }
                    }

                    CacheSkillDescInfo(pair, false);
                }
            }

            if (descMap.PassiveDescMap != null)
            {
                foreach (var pair in descMap.PassiveDescMap.Values)
                {
                    // Null entries are passed on and ignored inside CacheNewSkillDescInfo.
                    CacheNewSkillDescInfo(pair);
                }
            }

            return descMap;
        }

        /// <summary>
        /// Always overwrites the cache entry for tableId, storing null when loading fails.
        /// </summary>
        public static void DeserializeUnitSkillDescription(int tableId)
        {
            var fileName = GetSkillDescJsonFileName(tableId);
            var dataMap = DeserializeUnitSkillDescriptionMap(fileName);
            _unitSkillDescMap[tableId] = dataMap;
        }

        /// <summary>
        /// The index at the end cannot throw, because DeserializeUnitSkillDescription has just
        /// stored an entry for tableId, though that entry may be null.
        /// </summary>
        public static UnitSkillDescription LoadUnitSkillDescMap(int tableId, bool bReload = false)
        {
            if (bReload == false)
            {
                if (_unitSkillDescMap.TryGetValue(tableId, out var output))
                {
                    return output;
                }
            }

            DeserializeUnitSkillDescription(tableId);

            return _unitSkillDescMap[tableId];
        }

        /// <summary>
        /// Returns null when the resource text is null and otherwise whatever JsonHelper produces;
        /// no targeting data is derived here, so callers run one of the Cache helpers afterwards.
        /// </summary>
        public static SkillDescription DeserializeSkillDescription(string skillDescFileNameWithDotJson)
        {
            var path = SkillDescRootDir + skillDescFileNameWithDotJson;
            var jsonData = NResourceManager.LoadFileFromResources(path, true);
            if (jsonData == null)
            {
                return null;
            }

            return JsonHelper.DeserializeObject<SkillDescription>(jsonData, GetJsonDeserializerSettingsIncludeVector3());
        }

        /// <summary>
        /// Builds the filter chain for CacheSkillDescInfo from the trigger spec when
        /// useSpecForTrigger is true, otherwise from the effect spec, and returns null when that
        /// spec is null. Box ranges map BoxSize.z to Width and BoxSize.x to Height, and any other
        /// range type is treated as a sphere. Example: a sphere trigger range with inner radius 1
        /// and radius 4, called with all three flags true, gives [ClosestFromPosition,
        /// InRangeFromActor 1 to 4].
        /// </summary>
        private static TargetFilter[] GetTargetFilter(SkillDescription skillDesc,
            bool isFromActor,
            bool includeClosestFromPosition,
            bool useSpecForTrigger)
        {
            if (useSpecForTrigger == true)
            {
                var spec = skillDesc.TargetingSpecForTrigger;
                if (spec == null)
                {
                    return null;
                }

                if (isFromActor == true)
                {
                    // The closest-from-position filter is only ever prepended on the actor branch
                    // and always sits first in the array.
                    if (includeClosestFromPosition == true)
                    {
                        // Box ranges use the position-based box filter on this branch too; only
                        // sphere ranges switch to the actor-centred filter.
                        if (spec.Range.RangeType == AttackObjectType.Box)
                        {
                            return new TargetFilter[]
                            {
                                new TargetFilterClosestFromPosition(),
                                new TargetFilterInBoxFromPosition
                                {
                                    Width = spec.Range.BoxSize.z,
                                    Height = spec.Range.BoxSize.x,
                                }
                            };
                        }
                        else
                        {
                            return new TargetFilter[]
                            {
                                new TargetFilterClosestFromPosition(),
                                new TargetFilterInRangeFromActor
                                {
                                    MinimumRange = spec.Range.SphereInnerRadius,
                                    MaximumRange = spec.Range.SphereRadius,
                                }
                            };
                        }
                    }
                    else
                    {
                        if (spec.Range.RangeType == AttackObjectType.Box)
                        {
                            return new TargetFilter[]
                            {
                                new TargetFilterInBoxFromPosition
                                {
                                    Width = spec.Range.BoxSize.z,
                                    Height = spec.Range.BoxSize.x,
                                }
                            };
                        }
                        else
                        {
                            return new TargetFilter[]
                            {
                                new TargetFilterInRangeFromActor
                                {
                                    MinimumRange = spec.Range.SphereInnerRadius,
                                    MaximumRange = spec.Range.SphereRadius,
                                }
                            };
                        }
                    }
                }
                else
                {
                    // Without isFromActor the sphere case uses the position-centred filter, and
                    // includeClosestFromPosition has no effect.
                    if (spec.Range.RangeType == AttackObjectType.Box)
                    {
                        return new TargetFilter[]
                        {
                            new TargetFilterInBoxFromPosition
                            {
                                Width = spec.Range.BoxSize.z,
                                Height = spec.Range.BoxSize.x,
                            }
                        };
                    }
                    else
                    {
                        return new TargetFilter[]
                        {
                            new TargetFilterInRangeFromPosition
                            {
                                MinimumRange = spec.Range.SphereInnerRadius,
                                MaximumRange = spec.Range.SphereRadius,
                            }
                        };
                    }
                }
            }

            {
                // Same branching as the trigger block above, applied to
                // TargetingSpecForSkillEffect.
                var spec = skillDesc.TargetingSpecForSkillEffect;
                if (spec == null)
                {
                    return null;
                }

                if (isFromActor == true)
                {
                    if (includeClosestFromPosition == true)
                    {
                        if (spec.Range.RangeType == AttackObjectType.Box)
                        {
                            return new TargetFilter[]
                            {
                                new TargetFilterClosestFromPosition(),
                                new TargetFilterInBoxFromPosition
                                {
                                    Width = spec.Range.BoxSize.z,
                                    Height = spec.Range.BoxSize.x,
                                }
                            };
                        }
                        else
                        {
                            return new TargetFilter[]
                            {
                                new TargetFilterClosestFromPosition(),
                                new TargetFilterInRangeFromActor
                                {
                                    MinimumRange = spec.Range.SphereInnerRadius,
                                    MaximumRange = spec.Range.SphereRadius,
                                }
                            };
                        }
                    }
                    else
                    {
                        if (spec.Range.RangeType == AttackObjectType.Box)
                        {
                            return new TargetFilter[]
                            {
                                new TargetFilterInBoxFromPosition
                                {
                                    Width = spec.Range.BoxSize.z,
                                    Height = spec.Range.BoxSize.x,
                                }
                            };
                        }
                        else
                        {
                            return new TargetFilter[]
                            {
                                new TargetFilterInRangeFromActor
                                {
                                    MinimumRange = spec.Range.SphereInnerRadius,
                                    MaximumRange = spec.Range.SphereRadius,
                                }
                            };
                        }
                    }
                }
                else
                {
                    if (spec.Range.RangeType == AttackObjectType.Box)
                    {
                        return new TargetFilter[]
                        {
                            new TargetFilterInBoxFromPosition
                            {
                                Width = spec.Range.BoxSize.z,
                                Height = spec.Range.BoxSize.x,
                            }
                        };
                    }
                    else
                    {
                        return new TargetFilter[]
                        {
                            new TargetFilterInRangeFromPosition
                            {
                                MinimumRange = spec.Range.SphereInnerRadius,
                                MaximumRange = spec.Range.SphereRadius,
                            }
                        };
                    }
                }
            }
        }

        /// <summary>
        /// Older enrichment path. It returns early when TargetDescForTargeting is already set,
        /// which also skips the spawn fields at the end. A description whose trigger spec is not
        /// single-target and whose effect spec is null ends with a null TargetDescForTargeting, so
        /// a later call processes it again.
        /// </summary>
        private static void CacheSkillDescInfo(SkillDescription skillDesc, bool isActive)
        {
            if (skillDesc == null)
            {
                return;
            }

            if (skillDesc.TargetDescForTargeting != null)
            {
                return;
            }

            var isSingleTargeting = false;
            TargetDescription targetDesc = null;

            // Single targeting is decided by the trigger spec alone; when it is single, the effect
            // spec is not read at all.
            var triggerSpec = skillDesc.TargetingSpecForTrigger;
            if (triggerSpec != null)
            {
                isSingleTargeting = triggerSpec.IsSingleTargeting;
                if (isSingleTargeting == true)
                {
                    targetDesc = new TargetDescription
                    {
                        ObjectType = triggerSpec.ObjectType,
                        Side = triggerSpec.Side,
                    };
                    // Active skills chain closest-from-position with the trigger range. Passive
                    // ones use one closest-in-range filter whose radius is half of
                    // RangeIndicatorScale.x, so a scale x of 6 gives a maximum range of 3.
                    if (isActive == true)
                    {
                        targetDesc.Filters = GetTargetFilter(skillDesc, true, true, true);
                    }
                    else
                    {
                        targetDesc.Filters = new TargetFilter[]
                        {
                            new TargetFilterClosestInRangeFromPosition
                            {
                                MinimumRange = 0.0f,
                                MaximumRange = triggerSpec.Range.RangeIndicatorScale.x / 2.0f,
                            },
                        };
                    }
                }
            }

            // Reached for multi-target triggers and when the trigger spec is null; targetDesc
            // stays null if the effect spec is also null.
            if (isSingleTargeting == false)
            {
                var effectSpec = skillDesc.TargetingSpecForSkillEffect;

                if (effectSpec != null)
                {
                    targetDesc = new TargetDescription
                    {
                        ObjectType = effectSpec.ObjectType,
                        Side = effectSpec.Side,
                    };

                    // Actor-centred filters need both an active skill and an actor base position;
                    // in every other case position-centred filters are built.
                    var isFromActor = isActive == true && effectSpec.Range.BasePositionType == BasePositionType.Actor;
                    targetDesc.Filters = GetTargetFilter(skillDesc, isFromActor, false, false);
                }
            }

            // These fields are written even when targetDesc is null; the spawn unit id is 0 for
            // skills that spawn nothing.
            skillDesc.IsSingleTargeting = isSingleTargeting;
            skillDesc.TargetDescForTargeting = targetDesc;
            skillDesc.IsSpawnSpell = skillDesc.CheckSpawnSpell();
            skillDesc.SpawnUnitIdOfSpawnSpell = skillDesc.IsSpawnSpell == true ? skillDesc.GetSpawnUnitIdOfSpawnSpell() : 0;
        }

        /// <summary>
        /// Orders entries by Priority, lowest first; OrderBy is stable, so equal priorities keep
        /// their input enumeration order. The input map is left as it is, a new dictionary is
        /// returned, and a null value throws when its Priority is read.
        /// </summary>
        public static Dictionary<int, SkillDescription> SortByPriorityAscending(Dictionary<int, SkillDescription> skillDescMap)
        {
            var sortedMap = skillDescMap.OrderBy(pair => pair.Value.Priority);
            return sortedMap.ToDictionary(t => t.Key, t => t.Value);
        }

        /// <summary>
        /// Takes JsonHelper.SerializerSettings and adds a Vector3JsonConverter to its converter
        /// list before returning it.
        /// </summary>
        public static JsonSerializerSettings GetJsonSerializerSettingsIncludeVector3()
        {
            var settings = JsonHelper.SerializerSettings;
            settings.Converters.Add(new Vector3JsonConverter());
            return settings;
        }

        /// <summary>
        /// Deserialization counterpart, used by both file readers in this class so Vector3 fields
        /// in the JSON go through the converter.
        /// </summary>
        public static JsonSerializerSettings GetJsonDeserializerSettingsIncludeVector3()
        {
            var settings = JsonHelper.DeserializerSettings;
            settings.Converters.Add(new Vector3JsonConverter());
            return settings;
        }

        /// <summary>
        /// Unlike LoadUnitSkillDescMap it returns nothing and never rereads an id already present.
        /// </summary>
        public static void PreloadUnitSkillDescription(int tableId)
        {
            if (_unitSkillDescMap.ContainsKey(tableId) == false)
            {
                DeserializeUnitSkillDescription(tableId);
            }
        }

        /// <summary>
        /// Newer enrichment path with the same early return, but it always builds a
        /// TargetDescription: when both specs are empty it has None flags and null filters. Every
        /// description it processes therefore ends with a non-null TargetDescForTargeting and is
        /// processed only once.
        /// </summary>
        private static void CacheNewSkillDescInfo(SkillDescription skillDesc)
        {
            if (skillDesc == null)
            {
                return;
            }

            if (skillDesc.TargetDescForTargeting != null)
            {
                return;
            }

            var isSingleTargeting = false;
            TargetDescription targetDesc = null;
            var objectFlag = UnitObjectTypeFlag.None;
            var sideFlag = TargetSideTypeFlag.None;
            TargetFilter[] filters = null;
            TargetOrderType orderType = TargetOrderType.None;
            bool descending = false;

            // OrderType and Descending are copied from the trigger's own TargetDescription so
            // targeting sorts the same way; they stay None and false when the trigger or its
            // description is missing.
            if (skillDesc.SkillTrigger != null &&
                skillDesc.SkillTrigger.TargetDescription != null)
            {
                orderType = skillDesc.SkillTrigger.TargetDescription.OrderType;
                descending = skillDesc.SkillTrigger.TargetDescription.Descending;
            }

            var triggerSpec = skillDesc.TargetingSpecForTrigger;
            var effectSpec = skillDesc.TargetingSpecForSkillEffect;
            // A non-empty single-target trigger spec wins and gets a closest filter. A non-empty
            // multi-target trigger spec is used only when the effect spec is empty; otherwise the
            // non-empty effect spec is used. Example: a multi-target trigger with a non-empty
            // effect spec takes the effect's object type, side and range, with no closest filter.
            if (!triggerSpec.IsEmpty())
            {
                if (triggerSpec.IsSingleTargeting)
                {
                    isSingleTargeting = true;
                    objectFlag = triggerSpec.ObjectType;
                    sideFlag = triggerSpec.Side;
                    filters = GetNewTargetFilter(triggerSpec.Range, true);
                }
                else if (effectSpec.IsEmpty())
                {
                    objectFlag = triggerSpec.ObjectType;
                    sideFlag = triggerSpec.Side;
                    filters = GetNewTargetFilter(triggerSpec.Range, false);
                }
                else
                {
                    objectFlag = effectSpec.ObjectType;
                    sideFlag = effectSpec.Side;
                    filters = GetNewTargetFilter(effectSpec.Range, false);
                }
            }
            else if (!effectSpec.IsEmpty())
            {
                objectFlag = effectSpec.ObjectType;
                sideFlag = effectSpec.Side;
                filters = GetNewTargetFilter(effectSpec.Range, false);
            }

            targetDesc = new TargetDescription
            {
                ObjectType = objectFlag,
                Side = sideFlag,
                Filters = filters,
                OrderType = orderType,
                Descending = descending,
            };

            skillDesc.IsSingleTargeting = isSingleTargeting;
            skillDesc.TargetDescForTargeting = targetDesc;
            skillDesc.IsSpawnSpell = skillDesc.CheckSpawnSpell();
            skillDesc.SpawnUnitIdOfSpawnSpell = skillDesc.IsSpawnSpell == true ? skillDesc.GetSpawnUnitIdOfSpawnSpell() : 0;
        }

        /// <summary>
        /// Builds [closest, range] or [range] from one range, with BasePositionType picking the
        /// actor- or position-centred variants. It returns null when the range is null or when the
        /// base position or range type matches none of the branches, even if a closest filter was
        /// requested.
        /// </summary>
        private static TargetFilter[] GetNewTargetFilter(TargetingRange argRange, bool argClosest)
        {
            if (argRange == null)
            {
                return null;
            }

            TargetFilter[] output = null;
            TargetFilter closestFilter = null;
            TargetFilter rangeFilter = null;

            if (argRange.BasePositionType == BasePositionType.Actor)
            {
                if (argClosest)
                {
                    closestFilter = new TargetFilterClosest();
                }

                if (argRange.RangeType == AttackObjectType.Box)
                {
                    // Width comes from BoxSize.z and Height from BoxSize.x, the same mapping as in
                    // GetTargetFilter.
                    rangeFilter = new TargetFilterInBoxFromActor
                    {
                        Width = argRange.BoxSize.z,
                        Height = argRange.BoxSize.x,
                    };
                }
                else if (argRange.RangeType == AttackObjectType.Sphere)
                {
                    rangeFilter = new TargetFilterInRangeFromActor
                    {
                        MinimumRange = argRange.SphereInnerRadius,
                        MaximumRange = argRange.SphereRadius,
                    };
                }
                else if (argRange.RangeType == AttackObjectType.Infinity)
                {
                    // An infinite range is expressed as a sphere from 0 to float.MaxValue rather
                    // than as a separate filter type.
                    rangeFilter = new TargetFilterInRangeFromActor
                    {
                        MinimumRange = 0.0f,
                        MaximumRange = float.MaxValue,
                    };
                }
            }
            else if (argRange.BasePositionType == BasePositionType.Position)
            {
                if (argClosest)
                {
                    closestFilter = new TargetFilterClosestFromPosition();
                }

                if (argRange.RangeType == AttackObjectType.Box)
                {
                    rangeFilter = new TargetFilterInBoxFromPosition
                    {
                        Width = argRange.BoxSize.z,
                        Height = argRange.BoxSize.x,
                    };
                }
                else if (argRange.RangeType == AttackObjectType.Sphere)
                {
                    rangeFilter = new TargetFilterInRangeFromPosition
                    {
                        MinimumRange = argRange.SphereInnerRadius,
                        MaximumRange = argRange.SphereRadius,
                    };
                }
                else if (argRange.RangeType == AttackObjectType.Infinity)
                {
                    rangeFilter = new TargetFilterInRangeFromPosition
                    {
                        MinimumRange = 0.0f,
                        MaximumRange = float.MaxValue,
                    };
                }
            }

            // The closest filter is always placed first, ahead of the range filter.
            if (rangeFilter != null)
            {
                if (closestFilter != null)
                {
                    output = new[]
                    {
                        closestFilter,
                        rangeFilter,
                    };
                }
                else
                {
                    output = new[]
                    {
                        rangeFilter,
                    };
                }
            }

            return output;
        }
    }
}
