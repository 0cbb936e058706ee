/*
 * Keeps the player's archer units on the map in step with the archer level. ReqReadyArchers gets
 * the unit mix from Archer.GetArchers and preloads pooled instances. ReqDeployArchers then spawns
 * one archer per slot index from that same stored list, at the map's archer transform for that
 * index. Start subscribes to level and map changes: a level change rebuilds the list and updates
 * slots in place, and a map change moves or hides archers. The static list is shared by these
 * paths, so deploying uses whatever the last ready call or level change stored.
 */
using System.Collections.Generic;
using UnityEngine;
using ObvaTro;
using ObvaTro.ObservableType;

namespace FenbeTia
{
    public class NArcherManager : MonoSingleton<NArcherManager>
    {
        /// <summary>
        /// Deployed archers keyed by slot index. The same index selects the position in the
        /// flattened unit list and the map's archer transform.
        /// </summary>
        Dictionary<int, NUnitArcher> m_dicDeployedArcher = new Dictionary<int, NUnitArcher>();

        static List<UnitAmount> s_lstArcherUnits = new List<UnitAmount>();

        public static void SetActive(bool argActive)
        {
            Instance.SafeSetActive(argActive);
        }

        public static AsyncGroupHandle ReqReadyArchers()
        {
            if (Instance == null) return null;

            return Instance.ReadyArchers(NUserManager.archerLevel);
        }

        AsyncGroupHandle ReadyArchers(int argArcherLevel)
        {
            s_lstArcherUnits = Archer.GetArchers(argArcherLevel);

            return PreloadArchers(s_lstArcherUnits);
        }

        /// <summary>
        /// Starts one pooled preload per non-empty entry, sized to its amount. It uses the unit
        /// table's resource ID when the unit has a row, and otherwise the unit ID itself. Null
        /// handles are left out of the group.
        /// </summary>
        AsyncGroupHandle PreloadArchers(List<UnitAmount> argUnits)
        {
            if (argUnits == null) return null;

            AsyncGroupHandle asyncGroupHandle = new AsyncGroupHandle();
            for (int i = 0, max = argUnits.Count; i < max; i++)
            {
                UnitAmount unitAmount = argUnits[i];
                if (unitAmount.isEmpty) continue;

                Unit unitData = Unit.GetTableData(unitAmount.unitID);
                int resourceID = (unitData != null) ? unitData.resourceID : unitAmount.unitID;
                AsyncHandle asyncHandle = NPoolManager.PreloadPoolAsync(ResourceCategoryType.Character, resourceID.ToString(), unitAmount.amount);
                if (asyncHandle == null) continue;

                asyncGroupHandle.Add(asyncHandle);
            }

            return asyncGroupHandle;
        }

        void ClearArchers()
        {
            if (m_dicDeployedArcher.Count > 0)
            {
                // Despawns from a copy of the values, so the loop does not enumerate the
                // dictionary while archers despawn. Entries are not removed; a later deploy
                // overwrites them by index.
                NUnitArcher[] archers = new NUnitArcher[m_dicDeployedArcher.Count];
                m_dicDeployedArcher.Values.CopyTo(archers, 0);
                for (int i = 0, max = archers.Length; i < max; i++)
                {
                    if (archers[i] == null) continue;

                    archers[i].OnDespawn();
                }
            }
        }

        public static void ReqDeployArchers()
        {
            if (Instance == null) return;

            Instance.DeployArchers();
        }

        void DeployArchers()
        {
            ClearArchers();

            if (s_lstArcherUnits == null) return;

            int archerLevel = NUserManager.archerLevel;

            int index = 0;
            // Walks slot indices until GetArcherUnitID returns 0, which happens once the index
            // passes the list's total amount.
            int archerUnitID = GetArcherUnitID(index, s_lstArcherUnits);
            while (archerUnitID > 0)
            {
                DeployArcher(index, archerUnitID, archerLevel);

                index++;
                archerUnitID = GetArcherUnitID(index, s_lstArcherUnits);
            }
        }

        NUnitArcher DeployArcher(int argIndex, int argUnitID, int argLevel)
        {
            Transform tfPos = NMapSettings.ReqGetArcherTransform(argIndex);

            NUnitArcher archer = SpawnArcher(argUnitID, argLevel, tfPos);
            if (archer != null)
            {
                m_dicDeployedArcher[argIndex] = archer;
            }

            return archer;
        }

        NUnitArcher SpawnArcher(int argUnitID, int argLevel, Transform argTfPos)
        {
            NUnitArcher archer = UnitObjectManager.SpawnUnit(argUnitID, TeamSide.PlayerLeft, argLevel, transform) as NUnitArcher;
            if (archer == null) return null;

            Vector3 archerPosition = Vector3.zero;
            Vector3 archerDirection = Vector3.zero;
            // Without a transform for the slot, the archer spawns at the origin with a zero
            // direction.
            if (argTfPos != null)
            {
                archerPosition = argTfPos.position;
                archerDirection = argTfPos.forward;
            }
            archer.OnSpawn(archerPosition, archerDirection, null, 0);

            return archer;
        }


        void OnArcherLevel(ObEncInt argLevel)
        {
            int archerLevel = argLevel;

            s_lstArcherUnits = Archer.GetArchers(archerLevel);
            if (s_lstArcherUnits == null) return;

            int archerCount = 0;
            for (int i = 0; i < s_lstArcherUnits.Count; i++)
            {
                archerCount += s_lstArcherUnits[i].amount;
            }

            // Covers both the new total and the slots already deployed, so slots beyond a smaller
            // new total get despawned.
            int maxCount = Mathf.Max(archerCount, m_dicDeployedArcher.Count);

            for (int i = 0; i < maxCount; i++)
            {
                int archerUnitID = GetArcherUnitID(i, s_lstArcherUnits);
                NUnitArcher archer = null;
                m_dicDeployedArcher.TryGetValue(i, out archer);

                if (archerUnitID == 0)
                {
                    if (archer != null)
                        archer.OnDespawn();
                }
                else
                {
                    // A slot whose unit changed is despawned and redeployed with an effect. A slot
                    // that keeps the same unit only has its level updated.
                    if (archer != null && archer.OriginalUnitId != archerUnitID)
                    {
                        archer.OnDespawn();
                        archer = null;
                    }

                    if (archer == null)
                    {
                        archer = DeployArcher(i, archerUnitID, archerLevel);
                        if (archer != null)
                        {
                            EffectManager.ShowEffect("buff_transcendence", archer.transform.position, 2f);
                        }
                    }
                    else
                    {
                        archer.SetUnitLevel(archerLevel);
                    }
                }
            }
        }

        void OnMapType(MAP_TYPE argMapType, NMapSetInstance argMapInstance)
        {
            if (argMapInstance == null) return;

            // Enumerates the dictionary directly; the loop only moves or toggles archers and does
            // not change the dictionary.
            var enumerator = m_dicDeployedArcher.GetEnumerator();
            while (enumerator.MoveNext())
            {
                NUnitArcher archer = enumerator.Current.Value;
                if (archer == null) continue;

                // Slots with no transform on the new map are hidden rather than despawned.
                Transform tfPos = argMapInstance.archerTransforms.SafeGetAt(enumerator.Current.Key);
                if (tfPos != null)
                {
                    archer.Tf.position = tfPos.position;
                    archer.gameObject.SetActive(true);
                }
                else
                {
                    archer.gameObject.SetActive(false);
                }
            }
        }

        void OnDestroy()
        {
            NUserManager.archerLevel.DelObserver(OnArcherLevel);
            NMapSettings.onMapType.Delete(OnMapType);
        }

        void Start()
        {
            NUserManager.archerLevel.AddObserver(OnArcherLevel, false);
            NMapSettings.onMapType.Add(OnMapType);
        }

        /// <summary>
        /// Maps a flat slot index onto the list by running totals. With [(A, 5), (B, 5)], indices 0
        /// to 4 give A, 5 to 9 give B, and 10 or more give 0. Entries with amount 0 never match.
        /// </summary>
        static int GetArcherUnitID(int argIndex, List<UnitAmount> argUnits)
        {
            if (argUnits == null) return 0;

            int amount = 0;
            for (int i = 0, length = argUnits.Count; i < length; i++)
            {
                UnitAmount unitAmount = argUnits[i];

                amount += unitAmount.amount;
                if (argIndex < amount) return unitAmount.unitID;
            }

            return 0;
        }
    }
}
