/*
 * Runs a standing hero that, on spawn, reads the current values of four hero stat options and maps
 * them onto its statuses. It also moves itself to the Billboard layer while a unit slot is
 * selected. The slot observer added in OnSpawn is removed in OnDespawn.
 */
using ObvaTro;
using UnityEngine;

namespace FenbeTia
{
    public class NUnitHero : NUnitPlayerStanding
    {
        public override void OnSpawn(Vector3 position, Vector3 forward, SkillExecutionInfo info, int degree)
        {
            base.OnSpawn(position, forward, info, degree);

            // Each call feeds the option's current value through OnStatOption, so options set
            // before the spawn take effect.
            InitStatOption(STAT_OPTION.HERO_DAMAGE);
            InitStatOption(STAT_OPTION.HERO_DAMAGE_ADD);
            InitStatOption(STAT_OPTION.HERO_SKILL_COOLTIME);
            InitStatOption(STAT_OPTION.HERO_CRITICAL);

            // Paired with the DelObserver call in OnDespawn.
            UIUnitSlotItem.selectedSlot.AddObserver(OnSelectedSlot, true);
        }

        public override void OnDespawn(bool despawnedBySkill, float gainedManaPercent = 0)
        {
            base.OnDespawn(despawnedBySkill, gainedManaPercent);

            UIUnitSlotItem.selectedSlot.DelObserver(OnSelectedSlot);
        }

        void OnSelectedSlot(SlotInfo argSlot)
        {
            // Any slot other than SlotInfo.Empty counts as selected; clearing the selection
            // restores the normal layers through ApplyLayer.
            bool isSelected  = argSlot != SlotInfo.Empty;
            if (isSelected)
            {
                transform.SetLayerRecursively(NConstant.Layer.Billboard);
            }
            else
            {
                ApplyLayer();
            }
        }

        /// <summary>
        /// The damage and skill-cooldown options pass true; the _ADD damage option and critical
        /// chance pass false.
        /// </summary>
        protected override void OnStatOption(STAT_OPTION argOption, float argValue)
        {
            base.OnStatOption(argOption, argValue);

            if (argOption == STAT_OPTION.HERO_DAMAGE)
            {
                ApplyStatOptionToStatus(argOption, argValue, StatusType.PhysicalDamage, true);
            }
            else if (argOption == STAT_OPTION.HERO_DAMAGE_ADD)
            {
                ApplyStatOptionToStatus(argOption, argValue, StatusType.PhysicalDamage, false);
            }
            else if (argOption == STAT_OPTION.HERO_SKILL_COOLTIME)
            {
                ApplyStatOptionToStatus(argOption, argValue, StatusType.SkillChargeSpeed, true);
            }
            else if (argOption == STAT_OPTION.HERO_CRITICAL)
            {
                ApplyStatOptionToStatus(argOption, argValue, StatusType.CriticalChance, false);
            }
        }
    }
}
