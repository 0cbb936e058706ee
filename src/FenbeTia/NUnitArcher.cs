/*
 * Archer unit that, after the base spawn, initialises four archer stat options and maps each one
 * onto a status. Damage and attack speed are applied with the boolean argument true, and flat
 * damage and critical rate with false.
 */
using UnityEngine;
using ObvaTro;

namespace FenbeTia
{
    public class NUnitArcher : NUnitPlayerStanding
    {
        public NUnitArcher()
        {
        }

        public override void OnSpawn(Vector3 position, Vector3 forward, SkillExecutionInfo info, int degree)
        {
            base.OnSpawn(position, forward, info, degree);

            InitStatOption(STAT_OPTION.ARCHER_DAMAGE);
            InitStatOption(STAT_OPTION.ARCHER_DAMAGE_ADD);
            InitStatOption(STAT_OPTION.ARCHER_ATTACK_SPEED);
            InitStatOption(STAT_OPTION.ARCHER_CRITICAL_RATE);
        }

        protected override void OnStatOption(STAT_OPTION argOption, float argValue)
        {
            base.OnStatOption(argOption, argValue);

            // Options not matched here get no archer-specific handling and are left to the base
            // call above.
            if (argOption == STAT_OPTION.ARCHER_DAMAGE)
            {
                ApplyStatOptionToStatus(argOption, argValue, StatusType.PhysicalDamage, true);
            }
            else if (argOption == STAT_OPTION.ARCHER_DAMAGE_ADD)
            {
                ApplyStatOptionToStatus(argOption, argValue, StatusType.PhysicalDamage, false);
            }
            else if (argOption == STAT_OPTION.ARCHER_ATTACK_SPEED)
            {
                ApplyStatOptionToStatus(argOption, argValue, StatusType.AttackSpeed, true);
            }
            else if (argOption == STAT_OPTION.ARCHER_CRITICAL_RATE)
            {
                ApplyStatOptionToStatus(argOption, argValue, StatusType.CriticalChance, false);
            }
        }
    }
}
