/*
 * Shows a count badge plus "new" and "equip" markers for units. With a positive unit ID it judges
 * that one unit; otherwise it counts every unit in the table, optionally filtered by deck type.
 * IsCountable judges each unit. An owned unit counts when it can go into a deck or be levelled up
 * affordably. An unowned unit counts when its wave is reached, no unit of its group is owned, it
 * has no prerequisite unit and its price is affordable. Unit, money, stage, deck and
 * initialization events all lead to ApplyCount, which recomputes from scratch.
 */
using System.Linq;
using ObvaTro;

namespace FenbeTia
{
	public class UIIndicatorUnit : UIBaseIndicator
	{
		[UnityEngine.SerializeField]
		private UnityEngine.GameObject m_objNew;
		[UnityEngine.SerializeField]
		private UnityEngine.GameObject m_objEquip;

		/// <summary>
		/// A value below zero means every deck type; any other value filters units by
		/// NUnitExtensions.GetUnitDeckType.
		/// </summary>
		[UnityEngine.SerializeField]
		private DECK_TYPE m_eDeckType = DECK_TYPE.NONE;
		/// <summary>
		/// A positive ID makes this indicator track that one unit; zero or less uses the deck-type
		/// collection instead.
		/// </summary>
		[UnityEngine.SerializeField]
		private int m_iUnitID = -1;

		/// <summary>
		/// Cached from the currentStage observable and compared with each unit's openWave.
		/// </summary>
		private int m_iCurrentStage;

		public void SetUnitID(int argUnitID)
		{
			m_iUnitID = argUnitID;
			ApplyCount();
		}

		private void ApplyCount()
		{
			if (this.gameObject.activeInHierarchy == false)
				return;

			int nCount = 0;

			var bIsBuyable = false;
			var bIsEquipable = false;

			if (0 < m_iUnitID)
			{
				var bRetBuyable = false;
				var bRetEquipable = false;

				if (IsCountable(Unit.GetTableData(m_iUnitID), out bRetBuyable, out bRetEquipable))
				{
					bIsBuyable = bRetBuyable;
					bIsEquipable = bRetEquipable;

					// For a single unit the count is 1 only in the level-up case; when it is
					// buyable or equipable, the matching marker shows and the count stays 0.
					if (bIsBuyable == false && bIsEquipable == false)
						nCount = 1;
				}
			}
			else
			{
				System.Collections.Generic.IEnumerable<Unit> collection = null;

				if (m_eDeckType < 0)
					collection = Unit.Table.Values;
				else
					collection = Unit.Table.Values.Where(x => NUnitExtensions.GetUnitDeckType(x) == m_eDeckType);

				if (collection != null)
				{
					var bRetBuyable = false;
					var bRetEquipable = false;

					foreach (var unit in collection)
					{
						if (IsCountable(unit, out bRetBuyable, out bRetEquipable))
						{
							// Markers are ORed across units; e.g. 3 countable units, one of them
							// buyable, gives count 3 with the new marker on.
							bIsBuyable |= bRetBuyable;
							bIsEquipable |= bRetEquipable;
							nCount++;
						}
					}
				}
			}

			UpdateCount(nCount);

			m_objNew.SafeSetActive(bIsBuyable);
			m_objEquip.SafeSetActive(bIsEquipable);
		}

		/// <summary>
		/// Returns at the first rule that holds, so at most one out flag is set, and an equipable
		/// unit is never checked for level-up.
		/// </summary>
		private bool IsCountable(Unit unitData, out bool bBuyable, out bool bEquipable)
		{
			bBuyable = false;
			bEquipable = false;

			if (unitData == null)
				return false;

			var userUnit = NHeroManager.GetUserUnit(unitData.Id);

			if (userUnit != null)
			{
#region Equipable
				// Equipable means owned, not in the user's deck, and NHeroManager reports equip
				// availability for the unit's deck type.
				if (NHeroManager.IsUserDeckMember(unitData.Id) == false &&
					NHeroManager.IsEquipAvailable(NUnitExtensions.GetUnitDeckType(unitData)) == true)
				{
					bEquipable = true;
					return true;
				}
#endregion

#region Upgradable
				// Level-up needs a level below max, the stage requirement for the current level,
				// and enough money for that level's price.
				if (unitData.IsMaxLevel(userUnit.level) == false &&
					NUserManager.IsEnoughUnitLevelUpStage(userUnit.level, false) == true &&
					NUserManager.HasEnoughMoney(unitData.GetLevelUpPrice(userUnit.level), false) == true)
				{
					return true;
				}
#endregion
			}
			else
			{
				if (unitData.openWave <= m_iCurrentStage)
				{
#region Buyable
					// Owning any unit of the same group blocks buying this one.
					var inGroupUnit = NHeroManager.GetUserUnitGroup(unitData.groupID);
					if (inGroupUnit == null)
					{
						if (unitData.preUnitID == 0 && NUserManager.HasEnoughMoney(unitData.buyPrice, false))
						{
							bBuyable = true;
							return true;
						}
					}
#endregion
				}
			}

			return false;
		}

		private void OnUnitChanged(UserUnit argUserUnit)
		{
			if (argUserUnit == null)
				return;

			bool bCountable = false;

			// Filters the event to this indicator's scope first, so unrelated units don't trigger
			// a full recompute.
			if (0 < m_iUnitID)
			{
				if (argUserUnit.unitID == m_iUnitID)
					bCountable = true;
			}
			else
			{
				if (m_eDeckType < 0)
				{
					// 덱타입이 X 인 경우는 All이다
					bCountable = true;
				}
				else
				{
					var unit = Unit.GetTableData(argUserUnit.unitID);
					if (unit != null &&
						NUnitExtensions.GetUnitDeckType(unit) == m_eDeckType)
					{
						bCountable = true;
					}
				}
			}

			if (bCountable)
				ApplyCount();
		}

		private void OnCurrentStage(ObvaTro.ObservableType.ObEncInt argStageNo)
		{
			m_iCurrentStage = argStageNo;
			ApplyCount();
		}

		/// <summary>
		/// Any currency change recomputes, since IsCountable checks prices against current money.
		/// </summary>
		private void OnMoneyChanged(CURRENCY argCurrency, double argAmount, string argLog)
		{
			ApplyCount();
		}

		private void OnUserUnitLevelUp(UserUnit argUserUnit)
		{
			OnUnitChanged(argUserUnit);
		}

		private void OnBuyUserUnit(UserUnit argUserUnit)
		{
			OnUnitChanged(argUserUnit);
		}

		private void OnUserDeck(UserDeck argUserDeck)
		{
			ApplyCount();
		}

		private void OnUserInitialized(bool argSuccess)
		{
			if (argSuccess)
				ApplyCount();
		}

		private void OnEnable()
		{
			// Updating the stage also runs ApplyCount, catching changes missed while the object
			// was inactive.
			if (NUserManager.isInitialized.value)
				OnCurrentStage(NUserManager.currentStage);
		}

		private void OnDestroy()
		{
			UserUnit.onLevelUp.Delete(OnUserUnitLevelUp);
			NHeroManager.onBuyUnit.Delete(OnBuyUserUnit);
			NUserManager.onMoneyChanged.Delete(OnMoneyChanged);
			NUserManager.currentStage.DelObserver(OnCurrentStage);
			UserDeck.onChanged.Delete(OnUserDeck);
			NUserManager.isInitialized.DelObserver(OnUserInitialized);
		}

		private void Start()
		{
			UserUnit.onLevelUp.Add(OnUserUnitLevelUp);
			NHeroManager.onBuyUnit.Add(OnBuyUserUnit);
			NUserManager.onMoneyChanged.Add(OnMoneyChanged);
			NUserManager.currentStage.AddObserver(OnCurrentStage);
			UserDeck.onChanged.Add(OnUserDeck);
			NUserManager.isInitialized.AddObserver(OnUserInitialized, true);
		}
	}
}
