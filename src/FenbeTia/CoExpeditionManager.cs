/*
 * Selects targets and describes targeting areas for units. TargetingHelper has static pickers that
 * scan a set of NUnitObject and keep one candidate: lowest Hp, lowest Hp ratio, lowest Exp,
 * nearest, farthest, or random. The enumerable versions filter through SelectTargetables first.
 * The _op versions index a List directly and either check IsDeadOrDespawned and IsTargetable
 * inline or, for the distance pickers, do not check them at all. The spec classes hold range data
 * that the extension predicates read, and TargetFilterCurrentTarget limits a filter to the actor's
 * current target.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace FenbeTia
{
    public static class TargetingHelper
    {
        public const UnitObjectTypeFlag TargetObjectTypeFlag = UnitObjectTypeFlag.Targetable;

        /// <summary>
        /// Materializes the candidates and returns the one at the index
        /// NGameController.GetRandomIndex gives for the list count. With isOnlyTargetable false,
        /// every input element is eligible, including ones SelectTargetables would drop. Returns
        /// null when no candidate is left.
        /// </summary>
        public static NUnitObject GetRandomTarget(IEnumerable<NUnitObject> characters, bool isOnlyTargetable = true)
        {
            var validCharacters = isOnlyTargetable ? characters.SelectTargetables().ToList() : characters.ToList();

            if (validCharacters.Count == 0) return null;
            int randomIndex = NGameController.GetRandomIndex(validCharacters.Count);

            return validCharacters[randomIndex];
        }

        /// <summary>
        /// Scans every element with no targetability filter and keeps the one with the smallest
        /// Exp. The comparison is strict, so the earlier of equal values wins. An empty sequence
        /// returns null.
        /// </summary>
        public static NUnitObject GetLowestExpTarget(IEnumerable<NUnitObject> characters)
        {
            NUnitObject result = null;
            float lowestHp = float.MaxValue;

            foreach (var c in characters)
            {
                if (c.Exp < lowestHp)
                {
                    result = c;
                    lowestHp = c.Exp;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns up to pickCount targetables by deleting random entries until pickCount remain,
        /// so the survivors keep their input order. Example: 5 targetables and pickCount 2 give
        /// removeCount 3, which means three random removals. When pickCount is at least the count,
        /// removeCount is zero or negative and the whole filtered list comes back. An empty
        /// filtered list yields null, not an empty sequence.
        /// </summary>
        public static IEnumerable<NUnitObject> GetRandomTarget(IEnumerable<NUnitObject> characters, int pickCount)
        {
            var validCharacters = characters.SelectTargetables().ToList();

            if(validCharacters.Count == 0) return null;

            var removeCount = validCharacters.Count - pickCount;
            
            for (int i = 0; i < removeCount; ++i)
            {
                validCharacters.RemoveAt(NGameController.GetRandomIndex(validCharacters.Count));
            }

            return validCharacters;
        }

        /// <summary>
        /// Returns the targetable with the lowest current Hp. The strict less-than keeps the first
        /// of equal values, and null comes back when nothing is targetable.
        /// </summary>
        public static NUnitObject GetLowestHpTarget(IEnumerable<NUnitObject> characters)
        {
            NUnitObject result = null;
            float lowestHp = float.MaxValue;
            
            foreach(var c in characters.SelectTargetables())
            {
                if(c.Hp < lowestHp)
                {
                    result = c;
                    lowestHp = c.Hp;
                }
            }
            return result;
        }

        /// <summary>
        /// Uses the same Hp rule as GetLowestHpTarget, but only for targetables whose plain (not
        /// squared) distance from position falls inside the band.
        /// </summary>
        public static NUnitObject GetLowestHpTargetInRange(IEnumerable<NUnitObject> characters, Vector3 position, float rangeMin, float rangeMax)
        {
            NUnitObject result = null;
            float lowestHp = float.MaxValue;

            foreach (var c in characters.SelectTargetables())
            {
                var distance = position.GetDistance(c.Position);

                // A bound of zero or less turns that side off, so 0 for both considers every
                // targetable. The bounds are inclusive. Example: rangeMin 2 and rangeMax 5 skip
                // targets at 1.5 and 6 but keep one at exactly 5.
                if ((rangeMin > 0.0f) && (distance < rangeMin)) continue;
                if ((rangeMax > 0.0f) && (distance > rangeMax)) continue;

                if (c.Hp < lowestHp)
                {
                    result = c;
                    lowestHp = c.Hp;
                }
            }

            return result;
        }

        public static NUnitObject GetLowestHpRatioTarget(IEnumerable<NUnitObject> characters)
        {
            NUnitObject result = null;
            float lowestHpRatio = float.MaxValue;

            foreach (var c in characters.SelectTargetables())
            {
                // Divides current Hp by the MaxHp status, so raw Hp does not decide. Example: a
                // unit at 60/200 (0.3) wins over one at 40/50 (0.8) even though its Hp is higher.
                float hpRatio = c.Hp / c.GetStatusValue(StatusType.MaxHp);

                if (hpRatio < lowestHpRatio)
                {
                    result = c;
                    lowestHpRatio = hpRatio;
                }
            }

            return result;
        }

        /// <summary>
        /// Combines the inclusive distance band of GetLowestHpTargetInRange with the ratio rule of
        /// GetLowestHpRatioTarget.
        /// </summary>
        public static NUnitObject GetLowestHpRatioTargetInRange(IEnumerable<NUnitObject> characters, Vector3 position, float rangeMin, float rangeMax)
        {
            NUnitObject result = null;
            float lowestHpRatio = float.MaxValue;

            foreach (var c in characters.SelectTargetables())
            {
                var distance = position.GetDistance(c.Position);

                if ((rangeMin > 0.0f) && (distance < rangeMin)) continue;
                if ((rangeMax > 0.0f) && (distance > rangeMax)) continue;

                float hpRatio = c.Hp / c.GetStatusValue(StatusType.MaxHp);

                if (hpRatio < lowestHpRatio)
                {
                    result = c;
                    lowestHpRatio = hpRatio;
                }
            }

            return result;
        }

        /// <summary>
        /// List-indexed form of GetLowestHpTarget that skips dead, despawned or untargetable
        /// entries itself. Count is read once, so the list must not change size during the scan.
        /// </summary>
        public static NUnitObject GetLowestHpTarget_op(List<NUnitObject> characters)
        {
            NUnitObject result = null;
            float lowestHp = float.MaxValue;
            
            int characterCount = characters.Count;
            for(int i = 0; i < characterCount; ++i)
            {
                var character = characters[i];

                if (character.IsDeadOrDespawned) continue;
                if (!character.IsTargetable) continue;

                if (character.Hp < lowestHp)
                {
                    result = character;
                    lowestHp = character.Hp;
                }
            }
            return result;
        }

        /// <summary>
        /// Works in place on the caller's list and returns nothing. It first removes dead,
        /// despawned or untargetable entries, then removes random entries until pickCount remain.
        /// Walking backward keeps the indices of unvisited entries valid while RemoveAt shifts
        /// later ones down.
        /// </summary>
        public static void GetRandomTarget_op(List<NUnitObject> characters, int pickCount)
        {
            int count = characters.Count;
            
            for(int i = count - 1; i >= 0 ; --i)
            {
                var target = characters[i];

                if (target.IsDeadOrDespawned || !target.IsTargetable)
                    characters.RemoveAt(i);
            }
                
            count = characters.Count;
            // An empty filtered list is left empty and no random removal runs.
            if (count == 0) return;

            var removeCount = count - pickCount;

            for (int i = 0; i < removeCount; ++i)
                characters.RemoveAt(NGameController.GetRandomIndex(characters.Count));
        }

        /// <summary>
        /// List-indexed form of GetLowestHpRatioTarget with the same inline dead and targetable
        /// checks as GetLowestHpTarget_op.
        /// </summary>
        public static NUnitObject GetLowestHpRatioTarget_op(List<NUnitObject> characters)
        {
            NUnitObject result = null;
            float lowestHpRatio = float.MaxValue;

            int characterCount = characters.Count;

            for (int i = 0; i < characterCount; ++i)
            {
                var character = characters[i];

                if (character.IsDeadOrDespawned) continue;
                if (!character.IsTargetable) continue;

                float hpRatio = character.Hp / character.GetStatusValue(StatusType.MaxHp);

                if (hpRatio < lowestHpRatio)
                {
                    result = character;
                    lowestHpRatio = hpRatio;
                }
            }

            return result;
        }

        /// <summary>
        /// Finds the nearest entry by squared distance across every element, with no dead or
        /// targetable check. It then tests only that winner against the bounds, so null comes back
        /// when the nearest entry is outside the band even if another entry lies inside it. Only a
        /// strictly greater distance is skipped, so the later of equal distances wins.
        /// </summary>
        public static NUnitObject GetClosestTargetToPosition_op(List<NUnitObject> targetList, Vector3 position, float minimunSqrDistance = float.MinValue, float maximunSqrDistance = float.MinValue)
        {
            NUnitObject result = null;
            float closestDistance = float.MaxValue;

            int charCount = targetList.Count;

            for (int i = 0; i < charCount; ++i)
            {
                var target = targetList[i];
                float distanceBetween = target.Position.GetDistanceSqr(position);

                if (distanceBetween > closestDistance)
                    continue;

                result          = target;
                closestDistance = distanceBetween;
            }

            // A negative bound turns its side off, which is why the float.MinValue defaults leave
            // both sides open. Both comparisons are exclusive. Example: a winner at squared
            // distance 9 with bounds 4 and 9 is rejected because 9 is not below 9.
            if((minimunSqrDistance < 0f || closestDistance > minimunSqrDistance) &&
               (maximunSqrDistance < 0f || closestDistance < maximunSqrDistance))
            {
                return result;
            }

            return null;
        }
        
        /// <summary>
        /// Unlike GetClosestTargetToPosition_op, this applies the squared bounds to each entry
        /// before comparing, so the nearest entry inside the band wins. Here a bound of zero or
        /// less turns that side off and the bounds are inclusive. As elsewhere, the later of equal
        /// distances wins.
        /// </summary>
        public static NUnitObject GetClosestTargetToPositionInRange_op(List<NUnitObject> targetList, Vector3 position, float minimunSqrDistance = float.MinValue, float maximunSqrDistance = float.MinValue)
        {
            NUnitObject result = null;
            float closestDistance = float.MaxValue;

            int charCount = targetList.Count;

            for (int i = 0; i < charCount; ++i)
            {
                var target = targetList[i];

                float distanceBetween = target.Position.GetDistanceSqr(position);

                if ((minimunSqrDistance > 0f) && (distanceBetween < minimunSqrDistance))
                    continue;

                if ((maximunSqrDistance > 0f) && (distanceBetween > maximunSqrDistance))
                    continue;

                if (distanceBetween > closestDistance)
                    continue;

                result          = target;
                closestDistance = distanceBetween;
            }

            return result;
        }

        /// <summary>
        /// Mirror of GetClosestTargetToPosition_op that keeps the largest squared distance. The
        /// exclusive band check again runs only on the single farthest entry, and the later of
        /// equal distances wins.
        /// </summary>
        public static NUnitObject GetFarthestTargetToPosition_op(List<NUnitObject> targetList, Vector3 position, float minimunSqrDistance = float.MinValue, float maximunSqrDistance = float.MinValue)
        {
            NUnitObject result = null;
            float farestDistance = float.MinValue;

            int charCount = targetList.Count;

            for (int i = 0; i < charCount; ++i)
            {
                var target = targetList[i];
                float distanceBetween = target.Position.GetDistanceSqr(position);

                if (distanceBetween < farestDistance)
                    continue;

                result          = target;
                farestDistance  = distanceBetween;
            }

            if ((minimunSqrDistance < 0f || farestDistance > minimunSqrDistance) &&
               (maximunSqrDistance < 0f || farestDistance < maximunSqrDistance))
            {
                return result;
            }

            return null;
        }

        /// <summary>
        /// Filters each entry by the inclusive squared band, like
        /// GetClosestTargetToPositionInRange_op, and keeps the farthest one inside it. Returns null
        /// when the list is empty or no entry is in range.
        /// </summary>
        public static NUnitObject GetFarthestTargetToPositionInRange_op(List<NUnitObject> targetList, Vector3 position, float minimunSqrDistance = float.MinValue, float maximunSqrDistance = float.MinValue)
        {
            NUnitObject result = null;
            float farestDistance = float.MinValue;

            int charCount = targetList.Count;

            for (int i = 0; i < charCount; ++i)
            {
                var target = targetList[i];
                float distanceBetween = target.Position.GetDistanceSqr(position);

                if ((minimunSqrDistance > 0f) && (distanceBetween < minimunSqrDistance))
                    continue;

                if ((maximunSqrDistance > 0f) && (distanceBetween > maximunSqrDistance))
                    continue;

                if (distanceBetween < farestDistance)
                    continue;

                result = target;
                farestDistance = distanceBetween;
            }

            return result;
        }

        /// <summary>
        /// Returns the nearest targetable by plain distance; a null sequence gives null. The skip
        /// uses &gt;=, so the earlier of equal distances wins, the opposite of the _op versions.
        /// </summary>
        public static NUnitObject GetClosestTargetToPosition(IEnumerable<NUnitObject> characters, Vector3 position)
        {
            if (characters == null) return null;

            NUnitObject result = null;
            float closestDistance = float.MaxValue;

            foreach (var c in characters.SelectTargetables())
            {
                var distance = position.GetDistance(c.Position);
                if (distance >= closestDistance) continue;

                result = c;
                closestDistance = distance;
            }

            return result;
        }

        /// <summary>
        /// Applies the inclusive band per element, where zero or less turns a side off, then keeps
        /// the nearest, with the earlier element winning ties.
        /// </summary>
        public static NUnitObject GetClosestTargetToPositionInRange(IEnumerable<NUnitObject> characters, Vector3 position, float rangeMin, float rangeMax)
        {
            if (characters == null) return null;

            NUnitObject result = null;
            float closestDistance = float.MaxValue;

            foreach (var c in characters.SelectTargetables())
            {
                var distance = position.GetDistance(c.Position);

                if ((rangeMin > 0.0f) && (distance < rangeMin)) continue;
                if ((rangeMax > 0.0f) && (distance > rangeMax)) continue;

                if (distance >= closestDistance) continue;

                result = c;
                closestDistance = distance;
            }

            return result;
        }

        /// <summary>
        /// Returns the farthest targetable by plain distance. Starting from float.MinValue lets the
        /// first element always be accepted, and &lt;= keeps the earlier of equal distances.
        /// </summary>
        public static NUnitObject GetFarthestTargetToPosition(IEnumerable<NUnitObject> characters, Vector3 position)
        {
            if (characters == null) return null;

            NUnitObject result = null;
            float maxDistance = float.MinValue;

            foreach (var c in characters.SelectTargetables())
            {
                var distance = position.GetDistance(c.Position);
                if (distance <= maxDistance) continue;
                
                result = c;
                maxDistance = distance;
            }

            return result;
        }

        /// <summary>
        /// Returns the farthest targetable whose plain distance lies inside the inclusive band,
        /// where zero or less turns a side off.
        /// </summary>
        public static NUnitObject GetFarthestTargetToPositionInRange(IEnumerable<NUnitObject> characters, Vector3 position, float rangeMin, float rangeMax)
        {
            if (characters == null) return null;

            NUnitObject result = null;
            float maxDistance = float.MinValue;

            foreach (var c in characters.SelectTargetables())
            {
                var distance = position.GetDistance(c.Position);

                if ((rangeMin > 0.0f) && (distance < rangeMin)) continue;
                if ((rangeMax > 0.0f) && (distance > rangeMax)) continue;

                if (distance <= maxDistance) continue;

                result = c;
                maxDistance = distance;
            }

            return result;
        }
    }

    public static class TargetingSpecExtensions
    {
        /// <summary>
        /// Treats a null spec, or one whose ObjectType or Side is None, as empty.
        /// </summary>
        public static bool IsEmpty(this ITargetingSpec source)
        {
            if (source == null) return true;

            if (source.ObjectType == UnitObjectTypeFlag.None) return true;
            if (source.Side == TargetSideTypeFlag.None) return true;

            return false;
        }
    }

    /// <summary>
    /// Holds shape and indicator data. GetPosition reads SphereRadius, and the extension predicates
    /// read SphereAngle and RangeType.
    /// </summary>
    public class TargetingRange
    {
        public AttackObjectType RangeType;

        /// <summary>
        /// The attribute only records Position as a default for tools that honor it. The field
        /// itself still starts at the enum's zero value.
        /// </summary>
        [System.ComponentModel.DefaultValue(FenbeTia.BasePositionType.Position)]
        public BasePositionType BasePositionType;        
        public Vector3 BoxSize;
        
        public float SphereInnerRadius;
        public float SphereRadius;
        public float SphereAngle;
    
        public string    RangeIndicator;
        public Vector3   RangeIndicatorScale;
        public Vector3   BoxIndicatorRotation;
    }

    public class TargetingSpecForTrigger : ITargetingSpec
    {   
        public bool IsFixedDistance;
        public bool IsSingleTargeting;
        public UnitObjectTypeFlag ObjectType { get; set; }
        public TargetSideTypeFlag Side { get; set; }
        public TargetingRange Range { get; set; }

        /// <summary>
        /// Range is allocated here so GetPosition and IsSkillRangeAreaLimit can read its fields
        /// without a null check.
        /// </summary>
        public TargetingSpecForTrigger()
        {
            Range = new TargetingRange();
        }

        /// <summary>
        /// Limits an aimed point by SphereRadius. With IsFixedDistance set, or when inputPosition
        /// is farther than the radius, the result is basePosition plus SphereRadius times
        /// GetDirection toward inputPosition. Otherwise inputPosition comes back unchanged. Example
        /// with radius 4: an input 3 units away is kept, while one 10 units away is replaced by
        /// basePosition plus 4 times that direction.
        /// </summary>
        public Vector3 GetPosition(Vector3 basePosition, Vector3 inputPosition)
        {
            if (IsFixedDistance || basePosition.GetDistance(inputPosition) > Range.SphereRadius)
                return basePosition + (Range.SphereRadius * basePosition.GetDirection(inputPosition));

            return inputPosition;
        }
    }

    public static class TargetingSpecForTriggerExtentions
    {
        /// <summary>
        /// True whenever SphereAngle is below 360, which includes 0 and negative values.
        /// </summary>
        public static bool IsSkillRangeAreaLimit(this TargetingSpecForTrigger targetingSpecForTigger)
        {
            return targetingSpecForTigger.Range.SphereAngle < 360f;
        }
    }

    public class TargetingSpecForSkillEffect : ITargetingSpec
    {
        public int   RangeCount;
        public Vector3[] Offsets;
        
        public string    DirectionIndicator;
        public Vector3   DirectionIndicatorScale;

        public UnitObjectTypeFlag ObjectType { get; set; }
        public TargetSideTypeFlag Side { get; set; }
        public TargetingRange Range { get; set; }
    
        /// <summary>
        /// RangeCount starts at 1, and Range is allocated so the extension methods can read its
        /// fields directly.
        /// </summary>
        public TargetingSpecForSkillEffect()
        {
            Range = new TargetingRange();
            RangeCount = 1;
        }
    }

    public static class TargetingSpecForSkillEffectExtentions
    {
        /// <summary>
        /// True when RangeType is None at any angle, or when SphereAngle lies strictly between 0
        /// and 360. Because &amp;&amp; binds tighter than ||, the two angle tests form one group.
        /// Example: 90 gives true, while 0 or 360 give false unless RangeType is None.
        /// </summary>
        public static bool IsConicRangeType(this TargetingSpecForSkillEffect targetingSpecForSkillEffect)
        {
            return targetingSpecForSkillEffect.Range.RangeType == AttackObjectType.None || (0 < targetingSpecForSkillEffect.Range.SphereAngle) && (targetingSpecForSkillEffect.Range.SphereAngle < 360f);
        }  
    }

    public class TargetFilterCurrentTarget : TargetFilter
    {
        /// <summary>
        /// Passes only when the actor has a current target and the candidate is that same object.
        /// </summary>
        protected override bool Predicate(NUnitObject actor, NUnitObject target)
        {
            return actor.CurrentTarget && target && (target == actor.CurrentTarget);
        }
    }
}
