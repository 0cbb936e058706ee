/*
 * Shows a popup with a unit's attack value and how much it rose, whenever a unit levels up or one
 * of its unit cards is upgraded. Start subscribes both handlers to static level-up events and
 * hides the popup, and OnDestroy removes them. Each handler computes a current damage with deck
 * and unit bonuses, then the same damage as it was one step earlier. It writes both numbers into a
 * localized text and reopens the popup with auto-close.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using String = System.String;
using Object = UnityEngine.Object;
using ObvaTro;

namespace FenbeTia
{
	public class UILevelUpNotiUnit : UIPopupBase
	{
		[SerializeField] UIUnitIcon m_uiUnitIcon;
		[SerializeField] Text m_txtAttack;
		[SerializeField] string m_szOpenAudioSfx;
		protected override void PlaySoundOpen()
		{
			NSoundManager.ReqPlayEffectSolo(m_szOpenAudioSfx);
		}
		/// <summary>
		/// Damage is the PhysicalDamage stat at the new level and at level minus one, with the same
		/// deck and unit bonuses applied to both.
		/// </summary>
		void OnUnitLevel(UserUnit argUnit)
		{
			if (argUnit == null) return;
			if (m_uiUnitIcon != null) m_uiUnitIcon.SetUnit(argUnit);

			var unitData = Unit.GetTableData(argUnit.unitID);

			// With no table row, the deck type stays NONE and its bonus options are still looked
			// up.
			var unitDeckType = DECK_TYPE.NONE;
			if (unitData != null) unitDeckType = unitData.GetUnitDeckType();
			
			var newDamage = 0f;
			var successDamage = 0f;
			var unitStat = UnitStatus.GetTableData(argUnit.unitID);
			if (unitStat != null)
			{
				newDamage = unitStat.GetLevelStatus(StatusType.PhysicalDamage, argUnit.level);
				var successStat = unitStat.GetLevelStatus(StatusType.PhysicalDamage, argUnit.level - 1);

				var deckAdd = NOptionStat.GetOption(unitDeckType.GetDamageAddOption());
				var deckRate = NOptionStat.GetOption(unitDeckType.GetDamageRateOption());

				var unitOption = NOptionStat.GetUnitOption(argUnit.unitID);
				if (unitOption != null)
				{
					deckAdd += unitOption.GetOption(STAT_OPTION.UNIT_DAMAGE_ADD);
					deckRate += unitOption.GetOption(STAT_OPTION.UNIT_DAMAGE);
				}

				// Example: base 100 at the new level and 90 before, add 10 and rate 0.2, gives
				// (100+10)*1.2=132 against (90+10)*1.2=120, so the difference is 12.
				newDamage = (newDamage + deckAdd) * (1 + deckRate);
				successStat = (successStat + deckAdd) * (1 + deckRate);

				successDamage = newDamage - successStat;
			}

			if (m_txtAttack != null)
			{
				m_txtAttack.text = String.Format(ObvaTro.StringLocalizer.GetLocalizedString("TXT_LEVELUP_ATTACK"),
					newDamage, successDamage);
			}

			// Closing silently first lets a new event replace a popup already showing, and then
			// the auto-close timer starts again.
			CloseSilently();
			Open();
			StartAutoClose();
		}
		/// <summary>
		/// A card upgrade leaves the unit's level unchanged, so the earlier damage comes from
		/// removing this upgrade's option gain from the bonuses.
		/// </summary>
		void OnUnitCardUpgrade(UserUnitCard argUnitCard)
		{
			if (argUnitCard == null) return;
			var artifactData = NArtifact.GetTableData(argUnitCard.artifactID);
			if (artifactData == null) return;
			var userUnit = NHeroManager.GetUserUnitGroup(artifactData.unitGroupID);
			if (userUnit == null) return;

			var payDamageAdd = 0f;
			var payDamageRate = 0f;

			// Each gain is the stat at the card level minus the stat one level lower, and if
			// several entries share an option, the last one wins.
			foreach (var optionStat in artifactData.optionList)
			{
				if (optionStat.option == STAT_OPTION.UNIT_DAMAGE_ADD)
				{
					payDamageAdd = optionStat.GetStat(argUnitCard.level);
					payDamageAdd -= optionStat.GetStat(argUnitCard.level - 1);
				}
				else if (optionStat.option == STAT_OPTION.UNIT_DAMAGE)
				{
					payDamageRate = optionStat.GetStat(argUnitCard.level);
					payDamageRate -= optionStat.GetStat(argUnitCard.level - 1);
				}
			}

			var unitData = Unit.GetTableData(userUnit.unitID);
			if (m_uiUnitIcon != null)
			{
				var resourceID = userUnit.unitID;
				if (unitData != null) resourceID = unitData.resourceID;

				m_uiUnitIcon.SetIcon(resourceID);
				if (m_uiUnitIcon.txtLevel != null)
				{
					// The icon shows the card level with a plus sign, not the unit level.
					m_uiUnitIcon.txtLevel.SetLocalizedText("+" + argUnitCard.level);
				}
			}

			var unitDeckType = unitData != null ? unitData.GetUnitDeckType() : DECK_TYPE.NONE;

			var newDamage = 0f;
			var successDamage = 0f;
			var unitStat = UnitStatus.GetTableData(userUnit.unitID);
			if (unitStat != null)
			{
				newDamage = unitStat.GetLevelStatus(StatusType.PhysicalDamage, userUnit.level);

				var deckAdd = 0f;
				var deckRate = 1f;
				// The earlier value starts from the unbonused base stat and gets its bonuses
				// further down.
				var successStat = newDamage;

				var unitOption = NOptionStat.GetUnitOption(userUnit.unitID);
				if (unitOption != null)
				{
					deckAdd = unitOption.GetOption(STAT_OPTION.UNIT_DAMAGE_ADD) +
					          NOptionStat.GetOption(unitDeckType.GetDamageAddOption());
					deckRate = unitOption.GetOption(STAT_OPTION.UNIT_DAMAGE) +
					           NOptionStat.GetOption(unitDeckType.GetDamageRateOption());

					newDamage = (newDamage + deckAdd) * (1f + deckRate);
				}

				// Example: base 100, add 15 of which the card gives 5, rate 0.1, gives
				// 115*1.1=126.5 against 110*1.1=121, so the difference is 5.5.
				deckAdd -= payDamageAdd;
				deckRate -= payDamageRate;

				successStat = (successStat + deckAdd) * (1f + deckRate);
				successDamage = newDamage - successStat;
			}

			if (m_txtAttack != null)
			{
				m_txtAttack.text = String.Format(ObvaTro.StringLocalizer.GetLocalizedString("TXT_LEVELUP_ATTACK"),
					newDamage, successDamage);
			}

			CloseSilently();
			Open();
			StartAutoClose();
		}
		protected override void OnDestroy()
		{
			base.OnDestroy();
			UserUnit.onLevelUp.Delete(OnUnitLevel);
			UserUnitCard.onCardLevelUp.Delete(OnUnitCardUpgrade);
		}
		void Start()
		{
			UserUnit.onLevelUp.Add(OnUnitLevel);
			UserUnitCard.onCardLevelUp.Add(OnUnitCardUpgrade);

			CloseSilently();
		}
	}
}
