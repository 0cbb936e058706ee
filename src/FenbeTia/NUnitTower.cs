/*
 * A tower unit that reuses the standing player unit's behaviour, adding its own animation names,
 * tower stat options and a layer switch driven by the UI's selected slot. Spawning registers the
 * three tower options and subscribes to slot selection; despawning unsubscribes.
 */
using ObvaTro;
using UnityEngine;

namespace FenbeTia
{
	public class NUnitTower : NUnitPlayerStanding
	{
		public NUnitTower()
		{
		}

		/// <summary>
		/// Only the idle and dead states have clips; any other state yields null.
		/// </summary>
		protected override string GetAnimationName(BasicStateType type)
		{
			switch (type)
			{
				case BasicStateType.Idle:
					return "wait";
				case BasicStateType.Dead:
					return "death";
				default:
					return null;
			}
		}

		public override void OnSpawn(Vector3 position, Vector3 forward, SkillExecutionInfo info, int degree)
		{
			base.OnSpawn(position, forward, info, degree);
			// Registered after the base spawn so OnStatOption can route these options.
			InitStatOption(STAT_OPTION.TOWER_DAMAGE);
			InitStatOption(STAT_OPTION.TOWER_DAMAGE_ADD);
			InitStatOption(STAT_OPTION.TOWER_CRITICAL);
			
			UIUnitSlotItem.selectedSlot.AddObserver(OnSelectedSlot, true);
		}

		public override void OnDespawn(bool despawnedBySkill, float gainedManaPercent = 0)
		{
			base.OnDespawn(despawnedBySkill, gainedManaPercent);
			// Without this, a despawned tower would keep receiving slot changes.
			UIUnitSlotItem.selectedSlot.DelObserver(OnSelectedSlot);
		}

		protected override void OnStatOption(STAT_OPTION argOption, float argValue)
		{
			base.OnStatOption(argOption, argValue);

			if (argOption == STAT_OPTION.TOWER_DAMAGE)
			{
				// Both damage options feed physical damage, differing only in the flag passed.
				ApplyStatOptionToStatus(argOption, argValue, StatusType.PhysicalDamage, true);
			}
			else if (argOption == STAT_OPTION.TOWER_DAMAGE_ADD)
			{
				ApplyStatOptionToStatus(argOption, argValue, StatusType.PhysicalDamage, false);
			}
			else if (argOption == STAT_OPTION.TOWER_CRITICAL)
			{
				ApplyStatOptionToStatus(argOption, argValue, StatusType.CriticalChance, false);
			}
		}

		private void OnSelectedSlot(SlotInfo argSlot)
		{
			// True when any slot other than SlotInfo.Empty is selected, which moves the whole
			// hierarchy to the billboard layer; otherwise ApplyLayer restores it.
			var isEmpty = argSlot != SlotInfo.Empty;

			if (isEmpty)
			{
				transform.SetLayerRecursively(NConstant.Layer.Billboard);
			}
			else
			{
				ApplyLayer();
			}
		}
	}
}
