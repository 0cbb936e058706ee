/*
 * Builds an actor's target list in three stages: gather candidates by side and unit type from
 * NGameController, filter them (hidden-enemy rule first, then each entry of Filters in array
 * order), then optionally sort by distance. The plain methods chain lazy LINQ sequences and can
 * yield null. The _op methods clear and rewrite a list the caller supplies. Filters run before
 * ordering, so a filter that picks a single unit does so before the distance sort. Both
 * HasAnyTarget variants empty the list they are given before returning.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ObvaTro;

namespace FenbeTia
{
    public class TargetDescription
    {
        public UnitObjectTypeFlag ObjectType;
        public TargetSideTypeFlag Side;
        public TargetFilter[] Filters;
        public TargetOrderType OrderType;
        /// <summary>
        /// Only read when OrderType is Distance; true puts the farthest unit first.
        /// </summary>
        public bool Descending = false;


        /// <summary>
        /// Candidates are appended to temporaryTargets without clearing it first, so units already
        /// in it are also checked. Hidden enemies count only when they are the actor's aiming or
        /// taunted target, because includeEnemyHiddenUnit is passed as false.
        /// </summary>
        public bool HasAnyTarget(NUnitObject actor, List<NUnitObject> temporaryTargets)
        {
            IEnumerable<NUnitObject> candidates = GetCandidates(actor, temporaryTargets);
            candidates = ApplyFilters(actor, candidates, null, false);
            candidates = ApplyOrders(actor, candidates);

            // The check must run before the Clear below, because candidates is a lazy view over
            // temporaryTargets and clearing first would always give false.
            bool check = candidates != null && candidates.Any();
            temporaryTargets.Clear();
            
            DebugEmpty.LogFormat("TargetDescription.HasAnyTarget({0}) = {1}", actor.name, check);

            return check;
        }

        /// <summary>
        /// No position is passed, so position-based filters see null, and a filter that returns
        /// null makes the whole result null.
        /// </summary>
        public IList<NUnitObject> GetTargets(NUnitObject actor, bool includeEnemyHiddenUnit = true)
        {
            IEnumerable<NUnitObject> candidates = GetCandidates(actor);
            candidates = ApplyFilters(actor, candidates, null, includeEnemyHiddenUnit);
            candidates = ApplyOrders(actor, candidates);

            return candidates?.ToList();
        }

        public IList<NUnitObject> GetTargets(NUnitObject actor, Vector3 position, bool includeEnemyHiddenUnit = true)
        {
            IEnumerable<NUnitObject> candidates = GetCandidates(actor);
            // Vector3.zero means no position. A unit standing exactly at (0,0,0) is therefore
            // treated as if no point were given, and ClosestFromPosition then yields nothing.
            candidates = ApplyFilters(actor, candidates, position != Vector3.zero ? position : (Vector3?)null, includeEnemyHiddenUnit);
            candidates = ApplyOrders(actor, candidates);

            return candidates?.ToList();
        }

        /// <summary>
        /// Writes the result into targetList, replacing whatever it held.
        /// </summary>
        public void GetTargets_op(List<NUnitObject> targetList, NUnitObject actor, bool includeEnemyHiddenUnit = true)
        {
            GetCandidates_op(targetList, actor);
            ApplyFilters_op(actor, targetList, null, includeEnemyHiddenUnit);
            ApplyOrders_op(actor, targetList);
        }
        
        public void GetTargets_op(List<NUnitObject> targetList, NUnitObject actor, Vector3 position, bool includeEnemyHiddenUnit = true)
        {
            GetCandidates_op(targetList, actor);
            ApplyFilters_op(actor, targetList, position != Vector3.zero ? position : (Vector3?)null, includeEnemyHiddenUnit);
            ApplyOrders_op(actor, targetList);
        }
        
        /// <summary>
        /// Unlike HasAnyTarget, the list is cleared by GetCandidates_op first, so earlier contents
        /// are never counted. It is empty again on return.
        /// </summary>
        public bool HasAnyTarget_op(NUnitObject actor, List<NUnitObject> targetList)
        {
            GetCandidates_op(targetList, actor);
            ApplyFilters_op(actor, targetList, null, false);
            ApplyOrders_op(actor, targetList);

            bool check = targetList.Count > 0;
            targetList.Clear();
            return check;
        }

        /// <summary>
        /// Sets the direction on the filter objects held by this description, so it affects every
        /// later query made through them. Filters must not be null here, while ApplyFilters accepts
        /// a null array.
        /// </summary>
        public void SetDirectionToTargetFilterInBoxFromPosition(Vector3 direction)
        {
            for (int i = 0, count = Filters.Length; i < count; i++)
            {
                if (Filters[i] is TargetFilterInBoxFromPosition filter)
                {
                    filter.Direction = direction;
                }
            }
        }

        /// <summary>
        /// Despite the name, this fills the given list rather than returning an array.
        /// </summary>
        public void GetTargetsArray_op(NUnitObject actor, Vector3 position, List<NUnitObject> targets, bool includeEnemyHiddenUnit = true)
        {
            GetTargets_op(targets, actor, position, includeEnemyHiddenUnit);
        }

        public NUnitObject[] GetTargetsArray(NUnitObject actor, Vector3 position, bool includeEnemyHiddenUnit = true)
        {
            IList<NUnitObject> targets = GetTargets(actor, position, includeEnemyHiddenUnit);
            // Gives null rather than an empty array when nothing matches.
            return targets != null && targets.Any() ? targets.ToArray() : null;
        }

        //Targeting Sides
        private IEnumerable<NUnitObject> GetCandidates(NUnitObject actor) => GetCandidates(actor, new List<NUnitObject>());

        /// <summary>
        /// Allies are appended before enemies. When the side flag has both bits set, both teams are
        /// collected into the same list.
        /// </summary>
        private void GetCandidates_op(List<NUnitObject> targetList, NUnitObject actor)
        {
            targetList.Clear();
            
            TargetSideTypeFlag targetSide = this.GetTargetSideTypeFlag(actor);
            UnitObjectTypeFlag unitTypeFlag = this.GetTargetObjectTypeFlag(actor);
            bool needAlly = (targetSide & TargetSideTypeFlag.Ally) != 0;
            bool needEnemy = (targetSide & TargetSideTypeFlag.Enemy) != 0;
            TeamSide actorTeamSide = actor.TeamSide;
            // Any side other than PlayerLeft maps to PlayerLeft, so only two teams are handled.
            TeamSide reversedTeamSide = (actor.TeamSide == TeamSide.PlayerLeft ? TeamSide.PlayerRight : TeamSide.PlayerLeft);

            if (needAlly) 
                NGameController.FindAliveAndTargetableUnits_op(targetList, actorTeamSide, unitTypeFlag);
            
            if (needEnemy) 
                NGameController.FindAliveAndTargetableUnits_op(targetList, reversedTeamSide, unitTypeFlag);
        }
        
        /// <summary>
        /// Appends to the given list without clearing it, and keeps only units whose IsTargetable
        /// is true. A null result from FindAliveUnits adds nothing.
        /// </summary>
        private IEnumerable<NUnitObject> GetCandidates(NUnitObject actor, List<NUnitObject> candidates)
        {
            TargetSideTypeFlag targetSide = this.GetTargetSideTypeFlag(actor);
            UnitObjectTypeFlag unitTypeFlag = this.GetTargetObjectTypeFlag(actor);
            bool needAlly = (targetSide & TargetSideTypeFlag.Ally) != 0;
            bool needEnemy = (targetSide & TargetSideTypeFlag.Enemy) != 0;
            TeamSide actorTeamSide = actor.TeamSide;
            TeamSide reversedTeamSide = (actor.TeamSide == TeamSide.PlayerLeft ? TeamSide.PlayerRight : TeamSide.PlayerLeft);

            if (needAlly)
            {
                IList<NUnitObject> allyTargets = NGameController.FindAliveUnits(actorTeamSide, unitTypeFlag);
                if (allyTargets != null) 
                    candidates.AddRange(allyTargets.Where(unitObj => unitObj.IsTargetable));
            }

            if (needEnemy)
            {
                IList<NUnitObject> enemyTargets = NGameController.FindAliveUnits(reversedTeamSide, unitTypeFlag);
                if (enemyTargets != null) 
                    candidates.AddRange(enemyTargets.Where(unitObj => unitObj.IsTargetable));
            }

            return candidates;
        }

        private IEnumerable<NUnitObject> ApplyUnitObjectTypeFilter(IEnumerable<NUnitObject> targets, UnitObjectTypeFlag flag, bool includeSummonerIfIncludeChampion = false)
        {
            // Keeps targetable units whose type IsBelongTo the flag;
            // includeSummonerIfIncludeChampion is not read.
            return targets.Where(unitObj => unitObj.IsTargetable && unitObj.UnitObjectType.IsBelongTo(flag));
        }

        
        /// <summary>
        /// Runs only when the resolved side includes Enemy. It then tests every candidate, so
        /// hidden allies in a mixed Ally|Enemy query are dropped too. A hidden unit survives only
        /// if hidden units are allowed or it is the actor's aiming or taunted target.
        /// </summary>
        private IEnumerable<NUnitObject> ApplyEnemyFilter(TargetSideTypeFlag targetSide, NUnitObject actor, IEnumerable<NUnitObject> targets, bool includeEnemyHiddenUnit)
        {
            bool needEnemy = (targetSide & TargetSideTypeFlag.Enemy) != 0;

            if (needEnemy)
            {
                NUnitObject aimingTarget = actor.GetAimingTarget();
                NUnitObject tauntedTarget = actor.GetTauntedTarget();

                targets = targets.Where(t => includeEnemyHiddenUnit
                                            || !t.IsHidden
                                            || t == aimingTarget
                                            || t == tauntedTarget);
            }

            return targets;
        }
        
        private void ApplyEnemyFilter_op(TargetSideTypeFlag targetSide, NUnitObject actor, List<NUnitObject> targets, bool includeEnemyHiddenUnit)
        {
            bool needEnemy = (targetSide & TargetSideTypeFlag.Enemy) != 0;

            if (needEnemy)
            {
                NUnitObject aimingTarget = actor.GetAimingTarget();
                NUnitObject tauntedTarget = actor.GetTauntedTarget();

                // Walks backwards so RemoveAt does not shift unvisited items and skip one.
                for (int i = targets.Count - 1; i >= 0; i--)
                {
                    NUnitObject t = targets[i];
                    
                    if (includeEnemyHiddenUnit
                        || !t.IsHidden
                        || t == aimingTarget
                        || t == tauntedTarget)
                        continue;

                    targets.RemoveAt(i);
                }
            }
        }
        
        /// <summary>
        /// Returns null for null input. The side is resolved through the extension, so confusion
        /// flips which side the hidden rule checks.
        /// </summary>
        public IEnumerable<NUnitObject> ApplyFilters(NUnitObject actor, IEnumerable<NUnitObject> targets, Vector3? position, bool includeEnemyHiddenUnit = true)
        {
            if (targets == null) return null;

            TargetSideTypeFlag targetSide = this.GetTargetSideTypeFlag(actor);

            targets = ApplyEnemyFilter(targetSide, actor, targets, includeEnemyHiddenUnit);
            if (Filters == null) return targets;
            if (targets == null) return null;

            // Each filter receives the previous filter's output. For example, Filters [HasBuff,
            // Closest] keeps buffed units and then the nearest of them. If one filter yields null,
            // every later Filter call also returns null.
            return Filters.Aggregate(targets, (current, filter) => filter.Filter(actor, current, position));
        }

        public void ApplyFilters_op(NUnitObject actor, List<NUnitObject> targets, Vector3? position, bool includeEnemyHiddenUnit = true)
        {
            // An empty list returns at once, so no filter runs, including TargetFilterActor, which
            // would otherwise add the actor.
            if (targets.Count < 1) return;

            TargetSideTypeFlag targetSide = this.GetTargetSideTypeFlag(actor);

            ApplyEnemyFilter_op(targetSide, actor, targets, includeEnemyHiddenUnit);
            
            if (Filters == null || targets.Count < 1)
                return;

            // Filters mutate the same list in turn, in array order, each receiving the same
            // position.
            for (int i = 0; i < Filters.Length; i++)
            {
                Filters[i].Filter_op(actor, targets, position);
            }
        }

        private IEnumerable<NUnitObject> ApplyOrders(NUnitObject actor, IEnumerable<NUnitObject> targets)
        {
            if (targets == null) return null;
            // Only Distance is handled; any other value returns the sequence unchanged.
            if (OrderType == TargetOrderType.None) return targets;

            switch (OrderType)
            {
                case TargetOrderType.Distance:
                    // OrderBy is lazy and stable, so distances are read when the result is
                    // enumerated and equal distances keep candidate order.
                    return Descending ? targets.OrderByDescending(t => Vector3.Distance(actor.Position, t.Position)) : targets.OrderBy(t => Vector3.Distance(actor.Position, t.Position));
                default:
                    break;
            }

            return targets;
        }

        /// <summary>
        /// Sorts in place on squared distance, which gives the same order as true distance without
        /// a square root. List.Sort is not stable, so units at equal distance may swap.
        /// </summary>
        private void ApplyOrders_op(NUnitObject actor, List<NUnitObject> targets)
        {
            if (targets.Count < 1)
                return;

            if (OrderType == TargetOrderType.None)
                return;

            switch (OrderType)
            {
                case TargetOrderType.Distance:
                    if (Descending) 
                        targets.Sort((a, b) => (actor.Position - b.Position).sqrMagnitude.CompareTo((actor.Position - a.Position).sqrMagnitude));
                    else
                        targets.Sort((a, b) => (actor.Position - a.Position).sqrMagnitude.CompareTo((actor.Position - b.Position).sqrMagnitude));
                    break;
            }
        }
        
        

    }
}
