/*
 * Picks one unit from the unit table to recommend to the player and shows its icon, its price, and
 * a level-up, equip or buy button. Start hooks handlers for user initialization, gold, deck
 * changes, slot counts, the selected deck and unit level-ups, and OnDestroy removes the same ones.
 * Each handler reruns Initialize, so the suggestion is recomputed whenever any of these changes.
 * Initialize does nothing until the user manager reports it is initialized. The chosen unit's id
 * is kept in m_iGuideUnitID, and the click handlers use it to send the matching request.
 */
#region System
using ObvaTro;
using ObvaTro.ObservableType;
#endregion // System
#region Unity
using UnityEngine;
using UnityEngine.UI;
#endregion // Unity

namespace FenbeTia
{
	public class UIUnitUpgradeGuide : MonoBehaviour
	{
		#region Enums
		private enum GUIDE_MODE
		{
			NONE,
			UPGRADE,
			EQUIP,
			BUY,
		}
		#endregion // Enums

		#region Variables
		[SerializeField]
		private UIUnitIcon m_uiIcon = null;
		[SerializeField]
		private UICurrencyAmount m_uiPrice = null;
		[SerializeField]
		private Button m_btnUpgrade = null;
		[SerializeField]
		private Button m_btnEquip = null;
		[SerializeField]
		private Button m_btnBuy = null;		

		/// <summary>
		/// Stays 0 until Initialize receives a non-null unit; every request method treats 0 as
		/// "nothing chosen".
		/// </summary>
		private int m_iGuideUnitID = 0;
		#endregion // Variables

		#region Methods
		private void Initialize()
		{
			if (!NUserManager.isInitialized.value) return;
			// A null result from CheckUpgradableUnit is ignored by the overload below, so the
			// previous suggestion and id stay on screen.
			Initialize(CheckUpgradableUnit());
		}
		/// <summary>
		/// Chooses the mode from ownership. An owned deck member gets upgrade mode with its
		/// level-up price. An owned unit outside the deck gets equip mode with an empty price. An
		/// unowned unit gets buy mode with its buy price.
		/// </summary>
		private void Initialize(Unit argUnitData)
		{
			if (argUnitData == null) return;

			m_iGuideUnitID = argUnitData.Id;

			GUIDE_MODE eGuideMode = GUIDE_MODE.NONE;
			// Unowned units are shown as level 1.
			int iUnitLevel = 1;
			CurrencyAmount reqCurrency = CurrencyAmount.empty;

			UserUnit userUnit = NHeroManager.GetUserUnit(m_iGuideUnitID);
			if (userUnit != null)
			{
				iUnitLevel = userUnit.level;
				if (NHeroManager.IsUserDeckMember(m_iGuideUnitID))
				{
					eGuideMode = GUIDE_MODE.UPGRADE;
					reqCurrency = argUnitData.GetLevelUpPrice(userUnit.level);
				}
				else eGuideMode = GUIDE_MODE.EQUIP;
			}
			else
			{
				eGuideMode = GUIDE_MODE.BUY;
				reqCurrency = argUnitData.buyPrice;
			}

			if (m_uiIcon != null)
			{
				m_uiIcon.SetUnit(argUnitData.resourceID, iUnitLevel);
			}
			if (m_uiPrice != null)
			{
				m_uiPrice.SetAmount(reqCurrency);
			}

			// In equip mode reqCurrency is still empty. Only the upgrade and buy buttons take the
			// affordability result; the equip button's interactable state is left unchanged.
			bool bEnough = NUserManager.HasEnoughMoney(reqCurrency, false);
			if (m_btnUpgrade != null) m_btnUpgrade.interactable = bEnough;
			if (m_btnBuy != null) m_btnBuy.interactable = bEnough;

			m_btnUpgrade.SafeSetActive(eGuideMode == GUIDE_MODE.UPGRADE);
			m_btnEquip.SafeSetActive(eGuideMode == GUIDE_MODE.EQUIP);
			m_btnBuy.SafeSetActive(eGuideMode == GUIDE_MODE.BUY);
		}
		/// <summary>
		/// Scans every table unit and gives it a cost. A deck member below max level costs its
		/// level-up price. An owned unit that is not in a deck but can be equipped costs a gold
		/// marker of -1. An unowned unit whose group has no owned member and whose deck type can be
		/// equipped costs its buy price. Only gold-priced candidates are compared, and the best
		/// candidate so far is kept in guideUnit, iLimitGold and iGuideUnitLevel. Returns null when
		/// no candidate has a gold price.
		/// </summary>
		private Unit CheckUpgradableUnit()
		{
			double iLimitGold = 0;
			Unit guideUnit = null;
			int iGuideUnitLevel = 0;

			foreach (var pairUnit in Unit.Table)
			{
				Unit loopUnit = pairUnit.Value;
				if (loopUnit == null) continue;

				int iLoopLevel = 0;
				CurrencyAmount loopCurrency = CurrencyAmount.empty;
				UserUnit userUnit = NHeroManager.GetUserUnit(loopUnit.Id);
				if (userUnit != null)
				{
					iLoopLevel = userUnit.level;
					if (NHeroManager.IsUserDeckMember(loopUnit.Id))
					{
						if (loopUnit.IsMaxLevel(userUnit.level) == false) loopCurrency = loopUnit.GetLevelUpPrice(userUnit.level);
					}
					else if(NHeroManager.IsEquipAvailable(loopUnit.GetUnitDeckType()))
					{
						// The negative amount marks an equip candidate. Later branches test for
						// amount < 0, and once such a unit is chosen, iLimitGold becomes negative
						// too.
						loopCurrency = new CurrencyAmount(CURRENCY.GOLD, -1);
					}						
				}
				else
				{
					UserUnit groupUnit = NHeroManager.GetUserUnitGroup(loopUnit.groupID);
					// An unowned unit is skipped when another unit of its group is already owned.
					if (groupUnit != null) continue;

					if (NHeroManager.IsEquipAvailable(loopUnit.GetUnitDeckType()))
					{
						loopCurrency = loopUnit.buyPrice;
					}
				}

				if(loopCurrency.type == CURRENCY.GOLD)
				{
					bool bFind = false;
					// The first gold candidate is always taken.
					if(guideUnit == null) bFind = true;
					else if(iGuideUnitLevel == 0)
					{
						// When the current pick is unowned, only a cheaper unowned unit replaces
						// it; owned units never do.
						if(iLoopLevel == 0 && iLimitGold > loopCurrency.amount)
						{
							bFind = true;
						}
					}
					else if(iGuideUnitLevel > 0)
					{
						// When the current pick is an equip candidate, only another equip
						// candidate with a higher level replaces it.
						if(iLimitGold < 0)
						{
							if(iLoopLevel > 0 && loopCurrency.amount < 0 && iLoopLevel > iGuideUnitLevel)
							{
								bFind = true;
							}							
						}
						else
						{
							// When the current pick is a level-up, any equip candidate wins over
							// it, and so does an unowned unit the player can already afford.
							if (iLoopLevel > 0 && loopCurrency.amount < 0)
							{
								bFind = true;
							}
							else if(iLoopLevel == 0 && NUserManager.HasEnoughMoney(loopCurrency, false))
							{
								bFind = true;
							}
							else
							{								
								bool bNeedStageToEquip = !NUserManager.IsEnoughUnitLevelUpStage(iGuideUnitLevel, false);
								bool bNeedStageToLevelup = !NUserManager.IsEnoughUnitLevelUpStage(iLoopLevel, false);

								// The stage checks go by level. A unit whose level passes the
								// stage check replaces a current pick whose level fails it. A unit
								// failing the check is skipped entirely if the current pick
								// passes.
								if (bNeedStageToEquip)
								{
									if (bNeedStageToLevelup == false) bFind = true;
								}
								else if(bNeedStageToLevelup == true)
								{
									continue;
								}

								// 둘 중 하나만 stage제한 상태일 경우는 체크하지 않음.

								if (bFind == false)
								{
									// Otherwise price decides, and on equal prices the higher
									// level wins. For example, a level-3 pick at 500 gold is
									// replaced by a level-5 unit at 500 or by any unit at 400.
									if (iLimitGold > loopCurrency.amount)
									{
										bFind = true;
									}
									else if (iLimitGold == loopCurrency.amount && iLoopLevel > iGuideUnitLevel)
									{
										bFind = true;
									}
								}
							}
						}
					}					

					if (bFind)
					{
						guideUnit = loopUnit;
						iLimitGold = loopCurrency.amount;
						iGuideUnitLevel = iLoopLevel;
					}
				}				
			}

			return guideUnit;
		}

		/// <summary>
		/// Combines the three requests. A deck member is levelled up. An owned unit outside the
		/// deck is equipped into the first empty slot. An unowned unit is bought into that slot.
		/// Returns whether the request call succeeded.
		/// </summary>
		private bool ReqUpgradeUnit()
		{
			if (m_iGuideUnitID == 0) return false;
			bool bNeedEquip = false;

			UserUnit userUnit = NHeroManager.GetUserUnit(m_iGuideUnitID);
			if (userUnit != null)
			{
				if (NHeroManager.IsUserDeckMember(m_iGuideUnitID)) return NHeroManager.ReqLevelUpUserUnit(m_iGuideUnitID) != null;
				else bNeedEquip = true;
			}

			Unit unitData = Unit.GetTableData(m_iGuideUnitID);
			if (unitData == null) return false;

			DECK_TYPE eDeck = unitData.GetUnitDeckType();
			UserDeck userDeck = NHeroManager.GetUserDeck(eDeck, false);
			if(userDeck == null) return false;

			int iDeckIndex = userDeck.GetEmptyIndex();
			if (iDeckIndex < 0) return false;

			int iSlotCount = NUserManager.GetSlotCount(eDeck, false);
			// The empty index must also be below the user's slot count. For example, with 3 slots
			// an empty index of 3 fails.
			if (iDeckIndex < iSlotCount)
			{
				SlotInfo slotInfo = new SlotInfo(iDeckIndex, eDeck);
				if (bNeedEquip) return NHeroManager.SetUserDeckMember(slotInfo, m_iGuideUnitID);
				else return NHeroManager.ReqBuyUserUnit(m_iGuideUnitID, slotInfo) != null;
			}
			return false;
		}
		private bool ReqLevelUpUnit()
		{
			if (m_iGuideUnitID == 0) return false;
			UserUnit userUnit = NHeroManager.GetUserUnit(m_iGuideUnitID);
			if (userUnit == null) return false;

			return NHeroManager.ReqLevelUpUserUnit(m_iGuideUnitID) != null;
		}
		private bool ReqEquipUnit()
		{
			if (m_iGuideUnitID == 0) return false;
			UserUnit userUnit = NHeroManager.GetUserUnit(m_iGuideUnitID);
			if (userUnit == null) return false;
			// A unit already in a deck cannot be equipped again.
			if (NHeroManager.IsUserDeckMember(m_iGuideUnitID)) return false;

			Unit unitData = Unit.GetTableData(m_iGuideUnitID);
			if (unitData == null) return false;

			DECK_TYPE eDeck = unitData.GetUnitDeckType();
			UserDeck userDeck = NHeroManager.GetUserDeck(eDeck, false);
			if (userDeck == null) return false;

			int iDeckIndex = userDeck.GetEmptyIndex();
			if (iDeckIndex < 0) return false;

			int iSlotCount = NUserManager.GetSlotCount(eDeck, false);
			if (iDeckIndex < iSlotCount)
			{
				SlotInfo slotInfo = new SlotInfo(iDeckIndex, eDeck);
				return NHeroManager.SetUserDeckMember(slotInfo, m_iGuideUnitID);
			}
			return false;
		}
		private bool ReqBuyUnit()
		{
			if (m_iGuideUnitID == 0) return false;
			UserUnit userUnit = NHeroManager.GetUserUnit(m_iGuideUnitID);
			// Buying is refused for a unit that is already owned.
			if (userUnit != null) return false;

			Unit unitData = Unit.GetTableData(m_iGuideUnitID);
			if (unitData == null) return false;

			DECK_TYPE eDeck = unitData.GetUnitDeckType();
			UserDeck userDeck = NHeroManager.GetUserDeck(eDeck, false);
			if (userDeck == null) return false;

			int iDeckIndex = userDeck.GetEmptyIndex();
			if (iDeckIndex < 0) return false;

			int iSlotCount = NUserManager.GetSlotCount(eDeck, false);
			if (iDeckIndex < iSlotCount)
			{
				return NHeroManager.ReqBuyUserUnit(m_iGuideUnitID, new SlotInfo(iDeckIndex, eDeck)) != null;
			}
			return false;
		}
		#endregion // Methods

		#region Callbacks
		/// <summary>
		/// The bool results of the request methods are discarded here.
		/// </summary>
		public void OnClickLevelUp()
		{
			ReqLevelUpUnit();
		}
		public void OnClickEquip()
		{
			ReqEquipUnit();
		}
		public void OnClickBuy()
		{
			ReqBuyUnit();
		}
		public void OnClickDetail()
		{
			UIUnitDetail.OpenUnitDetail(m_iGuideUnitID);
		}

		private void OnUserInitialized(bool argSuccess)
		{
			Initialize();
		}
		private void OnUnitLevelUp(UserUnit argUnit)
		{
			Initialize();
		}
		private void OnUserDeck(UserDeck argDeck)
		{
			Initialize();
		}
		private void OnUserGold(ObEncDouble argGold)
		{
			Initialize();
		}
		private void OnSelectedDeck(int argDeckNo)
		{
			Initialize();
		}
		private void OnSlotCount(DECK_TYPE argDeckType, int argCount)
		{
			Initialize();
		}
		#endregion // Callbacks

		#region Unity
		private void OnDestroy()
		{
			UserUnit.onLevelUp.Delete(OnUnitLevelUp);
			UserDeck.onChanged.Delete(OnUserDeck);

			NHeroManager.selectedDeckNo.Unsubscribe(OnSelectedDeck);

			NUserManager.onSlotCount.Delete(OnSlotCount);
			NUserManager.userGold.DelObserver(OnUserGold);
			NUserManager.isInitialized.DelObserver(OnUserInitialized);
		}
		/// <summary>
		/// Every handler added here is removed in OnDestroy.
		/// </summary>
		private void Start()
		{
			UserUnit.onLevelUp.Add(OnUnitLevelUp);
			UserDeck.onChanged.Add(OnUserDeck);

			NHeroManager.selectedDeckNo.Subscribe(OnSelectedDeck, true);

			NUserManager.onSlotCount.Add(OnSlotCount);
			NUserManager.userGold.AddObserver(OnUserGold, true);
			NUserManager.isInitialized.AddObserver(OnUserInitialized, true);
		}
		#endregion // Unity
	}
}
