/*
 * Drives one row of a hero list: icon, name with unit-card upgrade level, level, buy or level-up
 * price, skill icons, equipment slots, card progress, stage lock, and the owned, equipped and
 * selected markers. One Initialize overload fills the row from a unit the player owns, and the
 * other fills it from a table unit that is not owned yet. Start subscribes the row to static unit,
 * deck, card, slot and stage events, and OnDestroy removes those subscriptions. Each handler
 * checks m_iUnitID to decide whether an event concerns this row, then re-runs Initialize or a
 * narrower update. The click handlers pass this unit's ID on to NHeroManager requests.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ObvaTro;
using ObvaTro.ObservableType;

namespace FenbeTia
{
	public class UIHeroListItem : MonoBehaviour
	{
		[SerializeField] private UIUnitIcon				m_uiUnitIcon;
		[SerializeField] private Text					m_txtName;
		[SerializeField] private Text					m_txtSlotNo;
		[SerializeField] private UICurrencyAmount		m_uiPrice;
		[SerializeField] private GameObject				m_objSelected;
		/// <summary>
		/// The owned and not-owned arrays are switched as opposite groups by SetOwned;
		/// Initialize(Unit) can then hide the not-owned group as well.
		/// </summary>
		[SerializeField] private GameObject[]			m_objOwned;
		[SerializeField] private GameObject[]			m_objNotOwned;
		[SerializeField] private GameObject[]			m_objEquipped;
		[SerializeField] private GameObject[]			m_objUnEquipped;
		[SerializeField] private GameObject				m_objMaxLevel;
		[SerializeField] private UICurrencyAmount		m_uiLvUpPrice;
		[SerializeField] private ChildMaker				m_makerSkillIcons;
		[SerializeField] private UIIndicatorUnit		m_uiIndicator;
		[SerializeField] private UIButtonPressing		m_btnLevelUp;
		[SerializeField] private UIInventoryItem[]		m_uiItemIcons;
		[SerializeField] private GameObject				m_objHeroOnly;
		[SerializeField] private GameObject				m_objLock;
		[SerializeField] private Text					m_txtLock;
		[SerializeField] private GameObject				m_objFree;
		[SerializeField] private Slider					m_sliderCardAmount;
		[SerializeField] private Text					m_txtCardAmount;

		/// <summary>
		/// Set only by SetUnit. Every event handler compares incoming units against this ID, and
		/// UpdateSelected never marks a row selected while it is 0 or less.
		/// </summary>
		private int 			m_iUnitID;
		/// <summary>
		/// Card level from the user's unit card, or 0 without one. ApplyUnitName shows it with the
		/// name, and SetUserUnitCard adds one to it to look up the next upgrade's price.
		/// </summary>
		private int				m_iCardUpgradeLevel;
		private string			m_szUnitName = string.Empty;
		/// <summary>
		/// Filled by SetClickCallback and called by OnClick after the detail popup request.
		/// </summary>
		private EventEx.Type<UIHeroListItem>	m_onClick;

		#region PROPERTY ////////////////////////////////////////////////////////////

		public int unitID
		{
			get { return m_iUnitID; }
		}

		#endregion // PROPERTY

		#region INITIALIZE //////////////////////////////////////////////////////////

		/// <summary>
		/// Fills the row for an owned unit. A null unit or a missing table row returns early and
		/// leaves the row showing whatever it showed before.
		/// </summary>
		public void Initialize(UserUnit argUnit)
		{
			if (argUnit == null)
				return;

			Unit unitData = Unit.GetTableData(argUnit.unitID);
			if (unitData == null)
				return;

			// SetUnit runs first because the later steps and the deck lookup read m_iUnitID.
			SetUnit(unitData);
			SetLevel(argUnit.level, unitData.IsMaxLevel(argUnit.level));
			// Level-up price from the unit's current level.
			CurrencyAmount upgradePrice = unitData.GetLevelUpPrice(argUnit.level);
			SetLvUpPrice(upgradePrice);
			UpdateEquipItems(unitData, argUnit.equipItems);

			// 챔피언 유닛 카드 표시
			NArtifact 	unitCardTable 	= null;
			UserUnitCard userUnitCard 	= null;
			if (unitData.statusData != null)
			{
				userUnitCard = NSkillManager.GetUserUnitCards(unitData.statusData.CardtID, false);
				unitCardTable = unitData.statusData.unitCard; 
			}
			// Both arguments may be null; SetUserUnitCard hides the card slider when the table
			// entry is null.
			SetUserUnitCard(userUnitCard, unitCardTable);
			
			SetOwned(true);

			// Refreshes the equipped marker from the current deck; OnUserDeckChanged ignores any
			// deck that is not the selected deck number.
			OnUserDeckChanged(NHeroManager.GetUserDeck(unitData.GetUnitDeckType(), false));
		}
		
		/// <summary>
		/// Fills the row for a unit the player does not own: level 1, buy price, empty equipment
		/// slots showing their slot types, and a lock judged against the current stage.
		/// </summary>
		public void Initialize(Unit argUnit)
		{
			if (argUnit == null)
				return;

			SetUnit(argUnit);
			SetLevel(1, argUnit.IsMaxLevel(1));
			SetBuyPrice(argUnit.buyPrice);
			UpdateEquipItems(argUnit, null);
			UpdateLock(argUnit, NUserManager.currentStage);
			
			// 챔피언 유닛 카드 표시
			NArtifact 	unitCardTable 	= null;
			UserUnitCard userUnitCard 	= null;
			if (argUnit.statusData != null)
			{
				userUnitCard = NSkillManager.GetUserUnitCards(argUnit.statusData.CardtID, false);
				unitCardTable = argUnit.statusData.unitCard; 
			}
			SetUserUnitCard(userUnitCard, unitCardTable);
			SetOwned(false);
			// For units of deck type NONE the not-owned widgets are also hidden, so neither
			// ownership group is shown.
			if (argUnit.GetUnitDeckType() == DECK_TYPE.NONE)
			{
				m_objNotOwned.SetActiveAll(false);
			}

			OnUserDeckChanged(NHeroManager.GetUserDeck(argUnit.GetUnitDeckType(), false));
		}

		/// <summary>
		/// Stores the unit's ID and name and rebuilds the parts that depend only on table data. A
		/// null unit leaves all of it unchanged.
		/// </summary>
		public void SetUnit(Unit argUnit)
		{
			if (argUnit == null)
				return;

			m_iUnitID = argUnit.Id;
			m_szUnitName = argUnit.Name;
			if (m_uiUnitIcon != null)
				m_uiUnitIcon.SetIcon(argUnit.resourceID);

			SetUnitSkills(SkillDescriptionHelper.LoadUnitSkillDescMap(m_iUnitID, false), argUnit.passiveArtifact);

			// 이게 여기에 있는 이유는 유닛이 바뀌면 선택된 슬롯이 바뀔수 있기 때문
			OnSelectedSlot(UIUnitSlotItem.selectedSlotInfo);
			
			// 레벨업 가능 표시 인디케이터
			if (m_uiIndicator != null)
			{
				m_uiIndicator.SetUnitID(m_iUnitID);
			}

			// 영웅 전용 표시
			m_objHeroOnly.SafeSetActive(argUnit.GetUnitDeckType() == DECK_TYPE.HERO);

			// 오픈 스테이지
			if (m_txtLock != null)
				m_txtLock.SetStageText(argUnit.openWave);
		}

		/// <summary>
		/// SetUserUnitCard calls this on both of its paths, so the name always reflects the latest
		/// card level.
		/// </summary>
		private void ApplyUnitName()
		{
			m_txtName.SetUnitNameText(m_szUnitName, m_iCardUpgradeLevel);
		}

		/// <summary>
		/// Rebuilds the icons in this order: the active skill, the default skills, the passive
		/// skills (each map in its enumeration order), then the passive artifact icon last. Skills
		/// without an icon are skipped, and the method does nothing when no icon maker is assigned.
		/// </summary>
		public void SetUnitSkills(UnitSkillDescription argSkillDesc, NArtifact argArtifact)
		{
			if (m_makerSkillIcons == null)
				return;

			m_makerSkillIcons.ClearChildren();

			if (argSkillDesc != null)
			{
				AddSkillIcon(argSkillDesc.GetActiveData());
				if (argSkillDesc.DefaultDescMap != null)
				{
					Dictionary<int, SkillDescription>.ValueCollection.Enumerator iter = argSkillDesc.DefaultDescMap.Values.GetEnumerator();
					while (iter.MoveNext())
					{
						AddSkillIcon(iter.Current.GetSkillData());
					}
				}

				if (argSkillDesc.PassiveDescMap != null)
				{
					Dictionary<int, SkillDescription>.ValueCollection.Enumerator iter = argSkillDesc.PassiveDescMap.Values.GetEnumerator();
					while (iter.MoveNext())
					{
						AddSkillIcon(iter.Current.GetSkillData());
					}
				}
			}
			if (argArtifact != null && !string.IsNullOrEmpty(argArtifact.icon))
			{
				UIIconItem icon = m_makerSkillIcons.CreateChild<UIIconItem>();
				if (icon != null)
				{
					icon.Initialize(ResourceCategoryType.IconPassiveSkill, argArtifact.icon);
					icon.gameObject.SetActive(true);
				}
			}
		}

		/// <summary>
		/// Uses m_makerSkillIcons without a null check; it is only called from SetUnitSkills after
		/// that method's own check.
		/// </summary>
		private void AddSkillIcon(UnitSkill argUnitSkill)
		{
			if (argUnitSkill == null || string.IsNullOrEmpty(argUnitSkill.SkillIcon) == true)
			{
				return;
			}

			UIIconItem skillIcon = m_makerSkillIcons.CreateChild<UIIconItem>();
			if (skillIcon != null)
			{
				skillIcon.Initialize(ResourceCategoryType.IconActiveSkill, argUnitSkill.SkillIcon);
				skillIcon.gameObject.SetActive(true);
			}
		}

		public void SetLevel(int argLevel, bool argIsMaxLevel)
		{
			if (m_uiUnitIcon != null)
				m_uiUnitIcon.SetLevel(argLevel);

			m_objMaxLevel.SafeSetActive(argIsMaxLevel);
		}

		public void SetBuyPrice(CurrencyAmount argAmount)
		{
			if (m_uiPrice != null)
				m_uiPrice.SetAmount(argAmount);
			// The free marker follows isEmpty on the amount, whether or not a price widget is
			// assigned.
			m_objFree.SafeSetActive(argAmount.isEmpty);
		}

		public void SetLvUpPrice(CurrencyAmount argAmount)
		{
			if (m_uiLvUpPrice != null)
				m_uiLvUpPrice.SetAmount(argAmount);
		}

		public void SetClickCallback(EventEx.On<UIHeroListItem> argOnClick)
		{
			m_onClick.Set(argOnClick);
		}

		private void SetOwned(bool argOwned)
		{
			m_objOwned.SetActiveAll(argOwned);
			m_objNotOwned.SetActiveAll(!argOwned);
		}

		/// <summary>
		/// A negative deck index means the unit is not in the deck. The slot text is one-based, so
		/// index 0 shows "1".
		/// </summary>
		private void SetEquipped(int argDeckIndex)
		{
			bool equipped = (argDeckIndex >= 0);

			m_objEquipped.SetActiveAll(equipped);
			m_objUnEquipped.SetActiveAll(!equipped);

			if (m_txtSlotNo != null)
				m_txtSlotNo.text = (argDeckIndex + 1).ToString();
		}

		private void UpdateSelected(SlotInfo argSlot)
		{
			bool selected = false;
			// NHeroManager resolves which unit occupies the given slot; the row is selected only
			// when that unit is this one.
			if (m_iUnitID > 0 && m_iUnitID == NHeroManager.GetUserDeckMemberID(argSlot))
				selected = true;

			m_objSelected.SafeSetActive(selected);
		}

		/// <summary>
		/// Only HERO and CAPTAIN units show equipment slots; every other type, or a null unit,
		/// hides all item icons.
		/// </summary>
		private void UpdateEquipItems(Unit argUnitData, List<string> argEquipUniqueIDs)
		{
			if (m_uiItemIcons == null)
				return;
			bool bValidEquipType = false;

			if (argUnitData != null)
			{
				var deckType = argUnitData.GetUnitDeckType();
				if (deckType == DECK_TYPE.HERO || deckType == DECK_TYPE.CAPTAIN)
				{
					bValidEquipType = true;
				}
			}
			
			for (int i = 0, imax = m_uiItemIcons.Length; i < imax; i++)
			{
				if (m_uiItemIcons[i] == null)
					continue;

				if (bValidEquipType)
				{
					m_uiItemIcons[i].gameObject.SetActive(true);

					// Slot i takes the i-th equipped unique ID. When no user item is found for it,
					// the icon shows the equipment type that the unit's table gives for that slot.
					UserEquipItem equipItem = NItemManager.GetUserEquipItem(argEquipUniqueIDs.SafeGetAt(i, null));
					if (equipItem != null)
					{
						m_uiItemIcons[i].Initialize(equipItem);
					}
					else	// 비워진 슬롯은 해당 슬롯에 맞는 아이템으로 설정
					{
						m_uiItemIcons[i].Initialize(argUnitData.GetEquipType(i));
					}
				}
				else
				{
					m_uiItemIcons[i].gameObject.SetActive(false);
				}
			}
		}

		/// <summary>
		/// The lock shows while the unit's openWave is above the stage progress. For example,
		/// openWave 10 is locked at stage 9 and unlocked at stage 10.
		/// </summary>
		private void UpdateLock(Unit argUnitData, int argStageProgress)
		{
			bool showLock = false;
			if (argUnitData != null && argUnitData.openWave > argStageProgress)
				showLock = true;

			m_objLock.SafeSetActive(showLock);
		}

		/// <summary>
		/// Registered in Start as the level-up button's keep-pressing action; it reports a non-null
		/// request result as success.
		/// </summary>
		public bool TryLevelUp()
		{
			return (NHeroManager.ReqLevelUpUserUnit(m_iUnitID) != null);
		}

		/// <summary>
		/// Shows progress toward the next card upgrade: the owned card amount against the UNIT_CARD
		/// amount in the price for the next level. For example, card level 2 with 7 cards, and a
		/// level-3 price needing 20 UNIT_CARD, gives a slider of 7 of 20 and the text "7/20".
		/// </summary>
		private void SetUserUnitCard(UserUnitCard argUserUnitCard, NArtifact argUnitCard)
		{
			// 챔피언 유닛 카드 표시
			if (argUnitCard == null)
			{
				m_sliderCardAmount.SafeSetActive(false);
				m_iCardUpgradeLevel = 0;
				ApplyUnitName();
				return;
			}

			// Reset before reading the card, so a missing user card counts as level 0 with 0
			// cards.
			m_iCardUpgradeLevel = 0;
			int iCurCount = 0;
			int iMaxCount = 0;
			if (argUserUnitCard != null)
			{
				m_iCardUpgradeLevel = argUserUnitCard.level;
				iCurCount = argUserUnitCard.amount;
			}
			// Only the first UNIT_CARD entry is used; when there is none the maximum stays 0.
			List<CurrencyAmount>	requiredCards = argUnitCard.GetUpgradePrices(m_iCardUpgradeLevel + 1);
			for (int i = 0, imax = requiredCards.Count; i < imax; i++)
			{
				if (requiredCards[i].type == CURRENCY.UNIT_CARD)
				{
					iMaxCount = (int)requiredCards[i].amount;
					break;
				}
			}

			if (m_sliderCardAmount != null)
			{
				m_sliderCardAmount.gameObject.SetActive(true);
				m_sliderCardAmount.maxValue = iMaxCount;
				m_sliderCardAmount.value 	= iCurCount;
			}
			if (m_txtCardAmount != null)
			{
				m_txtCardAmount.text = string.Format("{0}/{1}", iCurCount, iMaxCount);
			}

			ApplyUnitName();
		}


		#endregion // INITIALIZE

		#region UI ///////////////////////////////////////////////////////////////////

		/// <summary>
		/// Opens the unit detail popup for this unit, then notifies the callback that the owner
		/// registered.
		/// </summary>
		public void OnClick()
		{
			UIPopupGlobal<UIUnitDetail, int>.RequestOpen(m_iUnitID);

			m_onClick.Call(this);
		}

		public void OnClickEquip()
		{
			NHeroManager.SetUserDeckMember(UIUnitSlotItem.selectedSlotInfo, m_iUnitID);
		}

		public void OnClickUnEquip()
		{
			NHeroManager.UnsetUserDeckMember(m_iUnitID);
		}

		/// <summary>
		/// If the selected slot is empty, the purchase also places the unit into that slot;
		/// otherwise it only buys the unit.
		/// </summary>
		public void OnClickBuy()
		{
			if (NHeroManager.IsEmptySlot(UIUnitSlotItem.selectedSlotInfo) == true)
			{
				NHeroManager.ReqBuyUserUnit(m_iUnitID, UIUnitSlotItem.selectedSlotInfo);
			}
			else
			{
				NHeroManager.ReqBuyUserUnit(m_iUnitID);
			}
		}

		public void OnClickLevelUp()
		{
			NHeroManager.ReqLevelUpUserUnit(m_iUnitID);
		}

		#endregion // UI

		#region OBSERVER /////////////////////////////////////////////////////////////

		private void OnSelectedSlot(SlotInfo argSlot)
		{
			UpdateSelected(argSlot);
		}

		/// <summary>
		/// Buying and leveling up both rebuild the whole row from the updated user unit, but only
		/// for this row's unit.
		/// </summary>
		private void OnBuyUnit(UserUnit argUnit)
		{
			if (argUnit == null || argUnit.unitID != m_iUnitID)
				return;

			Initialize(argUnit);
		}

		private void OnUnitLevelUp(UserUnit argUnit)
		{
			if (argUnit == null || argUnit.unitID != m_iUnitID)
				return;

			Initialize(argUnit);
		}

		/// <summary>
		/// Only the deck whose ID equals the selected deck number changes the equipped and selected
		/// markers.
		/// </summary>
		private void OnUserDeckChanged(UserDeck argUserDeck)
		{
			if (argUserDeck == null || argUserDeck.ID != (int)NHeroManager.selectedDeckNo)
				return;

			SetEquipped(argUserDeck.GetMemberIndex(m_iUnitID));
			UpdateSelected(UIUnitSlotItem.selectedSlotInfo);
		}

		private void OnUnitEquipChanged(UserUnit argUnit, int argIndex, string argPrevUniqueID)
		{
			if (argUnit == null || argUnit.unitID != m_iUnitID)
				return;

			// The event carries only the user unit, so the table data is fetched again by ID.
			UpdateEquipItems(Unit.GetTableData(m_iUnitID), argUnit.equipItems);
		}


		/// <summary>
		/// Card changes take the same path as card level-ups.
		/// </summary>
		private void OnUserCardChanged(UserUnitCard argUserUnitCard)
		{
			OnUserUnitCardLevelUp(argUserUnitCard);
		}

		/// <summary>
		/// A card can apply to a group of units, so the row updates only when its unit is in the
		/// card's unit group.
		/// </summary>
		private void OnUserUnitCardLevelUp(UserUnitCard argUserUnitCard)
		{
			if (argUserUnitCard == null)
				return;

			NArtifact unitCardTable = NArtifact.GetTableData(argUserUnitCard.artifactID);
			if (unitCardTable == null)
				return;

			// 이 유닛이 카드가 적용되는 대상인가?
			List<int> unitIDs = Unit.GetUnitsInGroup(unitCardTable.unitGroupID);
			if (unitIDs == null || !unitIDs.Contains(m_iUnitID))
				return;

			SetUserUnitCard(argUserUnitCard, unitCardTable);
		}

		private void OnStageProgress(ObEncInt argCurrentStage)
		{
			UpdateLock(Unit.GetTableData(m_iUnitID), argCurrentStage);
		}
		
		/// <summary>
		/// Removes every subscription that Start adds; each one left in place would keep calling
		/// this destroyed row.
		/// </summary>
		private void OnDestroy()
		{
			NHeroManager.onBuyUnit.Delete(OnBuyUnit);
			UserUnit.onLevelUp.Delete(OnUnitLevelUp);
			UserUnit.onEquipChange.Delete(OnUnitEquipChanged);
			UserDeck.onChanged.Delete(OnUserDeckChanged);
			UserUnitCard.onChanged.Delete(OnUserCardChanged);
			UserUnitCard.onCardLevelUp.Delete(OnUserUnitCardLevelUp);
			UIUnitSlotItem.selectedSlot.DelObserver(OnSelectedSlot);
			NUserManager.currentStage.DelObserver(OnStageProgress);
		}

		/// <summary>
		/// The selected-slot observer is added with true and the stage observer with false. Both
		/// Initialize overloads already update the lock and selection themselves.
		/// </summary>
		private void Start()
		{
			if (m_btnLevelUp != null)
			{
				m_btnLevelUp.SetKeepPressingAction(TryLevelUp);
			}

			NHeroManager.onBuyUnit.Add(OnBuyUnit);
			UserUnit.onLevelUp.Add(OnUnitLevelUp);
			UserUnit.onEquipChange.Add(OnUnitEquipChanged);
			UserDeck.onChanged.Add(OnUserDeckChanged);
			UserUnitCard.onChanged.Add(OnUserCardChanged);
			UserUnitCard.onCardLevelUp.Add(OnUserUnitCardLevelUp);
			UIUnitSlotItem.selectedSlot.AddObserver(OnSelectedSlot, true);
			NUserManager.currentStage.AddObserver(OnStageProgress, false);
		}

		#endregion // OBSERVER
	}
}
