/*
 * The deploy popup for conquest battles. NConquestManager.onReadyBattleUnit triggers it. It builds
 * one slot per allowed deck position for the hero and captain decks. It also stores the deck
 * getter and equip request, lists the owned units that fit the hero deck, and opens on the HERO
 * tab while watching the per-type deck max counts. Changing the tab through
 * UIBattleUnitDeployTab.selectedTab relists the units and refreshes the max count and its level-up
 * price. m_deckSave holds the deck whose units are listed. Most handlers ignore events for any
 * other deck, and Close clears it together with the max-count observers.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ObvaTro;
using ObvaTro.ObservableType;

namespace FenbeTia
{
public class UIBattleUnitDeploy : UIPopupGlobal<UIBattleUnitDeploy, DECK_TYPE>
{
    [SerializeField] UIBattleUnitDeployItemMaker    m_uiItemMaker;
    [SerializeField] UIScrollSetter                 m_scrollSetter;
    [SerializeField] Text                           m_txtDeckMaxCount;
    [SerializeField] UICurrencyAmount               m_uiDeckLevelUpPrice;
    [SerializeField] GameObject                     m_objUpButton;
    [SerializeField] GameObject                     m_objMaxLevel;
    [SerializeField] GameObject                     m_objUpEffect;
    [SerializeField] GameObject                     m_objIndicator;

    /// <summary>
    /// Deck whose units are currently listed; null while closed or before anything is listed.
    /// </summary>
    UserDeck                                        m_deckSave;
    /// <summary>
    /// Returns the deck for a type; set in OnConquestReadyBattle and read by ListItem(DECK_TYPE).
    /// </summary>
    EventEx.Check<UserDeck, DECK_TYPE>              m_funcGetDeck;
    EventEx.Check<bool, DECK_TYPE, int, int>        m_funcReqEquip;

    /// <summary>
    /// Price of the next max-count level, kept so that money changes can recheck affordability
    /// without recomputing it.
    /// </summary>
    CurrencyAmount                                  m_buyPrice = CurrencyAmount.empty;
    public override void Close()
        {
        m_deckSave      = null;
        m_funcGetDeck   = null;

        // Removes the observers added in OnConquestReadyBattle, so later count changes no longer
        // reach a closed popup.
        ObEncInt encCount = NConquestManager.GetConquestDeckMaxCount(DECK_TYPE.HERO);
        if (encCount != null) {
            encCount.DelObserver(OnConquestHeroMaxCount);
        }

        encCount = NConquestManager.GetConquestDeckMaxCount(DECK_TYPE.CAPTAIN);
        if (encCount != null) {
            encCount.DelObserver(OnConquestCaptainMaxCount);
        }

        base.Close();
        }

    public override void CloseSilently()
        {
        m_deckSave      = null;
        m_funcGetDeck   = null;
        base.CloseSilently();
        }
    //--------------------
    //  함수
    //--------------------
    void ListItem(DECK_TYPE argDeckType, EventEx.Check<bool, DECK_TYPE, int, int> argFuncEquip)
        {
        UserDeck usetDeck = null;
        if (m_funcGetDeck != null) {
            usetDeck    = m_funcGetDeck(argDeckType);
        }

        // An unchanged deck keeps the current list and its scroll position; when both are null
        // nothing is cleared either.
        if (m_deckSave == usetDeck) { return; }

        ListItem(usetDeck, argFuncEquip);
        }
    void ListItem(UserDeck argDeck, EventEx.Check<bool, DECK_TYPE, int, int> argFuncEquip)
        {
        if (m_uiItemMaker == null)  { return; }

        // Restores the position saved by BackupPosition in Start, so every rebuilt list starts
        // from the same place.
        m_uiItemMaker.RestorePosition();
        m_uiItemMaker.ClearChildren();

        // A null deck leaves the list empty.
        if (argDeck == null) { return; }
        m_deckSave = argDeck;

        // 보유 유닛 목록을 우선 돌아주고..
        Dictionary<int, UserUnit>.ValueCollection.Enumerator tIt = NHeroManager.userUnits.Values.GetEnumerator();
        while (tIt.MoveNext()) {
            UserUnit userUnit = tIt.Current;
            if (userUnit == null) { continue; }

            // 해당 유닛 데이터를 찾아오고..
            Unit unit = Unit.GetTableData(userUnit.unitID);
            if (unit == null) { continue; }

            // 타입이 다르면 패스
            if (argDeck.type != unit.GetUnitDeckType()) { continue; }

            UIBattleUnitDeployItem uiItem = m_uiItemMaker.CreateChild();
            if (uiItem == null) { continue; }

            // Each item receives the same equip request and checks its own equipped state against
            // argDeck.
            uiItem.Initialize(userUnit, argDeck, argFuncEquip);
        } // while (tIt.MoveNext())
        }

    void SetDeckMaxCount(int argCount, CurrencyAmount argLvUpPrice)
        {
        if (m_txtDeckMaxCount != null) {
            m_txtDeckMaxCount.text = argCount.ToString();
        }

        if (m_uiDeckLevelUpPrice != null) {
            m_uiDeckLevelUpPrice.SetAmount(argLvUpPrice);
        }
        }
    void UpdateMaxCount(int argCount)
        {
        if (m_deckSave == null) {
            return;
        }

        int iCount = argCount;
        // The price shown is for the next level. Example: a current count of 5 shows the price of
        // count 6.
        m_buyPrice = NConquestUnitData.GetBuyPrice(m_deckSave.type, iCount + 1);
        SetDeckMaxCount( iCount,  m_buyPrice);

        // Example: with a type maximum of 8, a count of 7 still shows the up button, while 8 hides
        // it and shows the max-level object.
        bool bMax = (iCount >= NConquestUnitData.GetMaxUnitCount(m_deckSave.type));
        m_objUpButton.SafeSetActive(!bMax);
        m_objMaxLevel.SafeSetActive(bMax);
        // The indicator marks that the next level can be paid for now.
        m_objIndicator.SafeSetActive(NUserManager.HasEnoughMoney(m_buyPrice, false));
        }

    //--------------------
    //  UI Callback
    //--------------------
    public void OnClickStart()
        {
        NConquestManager.ReqStartBattle();
        }
    public void OnClickPause()
        {
        UIPause.RequestOpen(null);
        }
    public void OnClickLevelUpMaxCount()
        {
        if (m_deckSave == null) { return; }

        // The new count arrives through the max-count observers, which refresh the display.
        NConquestManager.ReqLevelUpDeckMaxCount(m_deckSave.type);
        }
    //--------------------
    //  Event Callback
    //--------------------
    public void OnChangedUserMoney(CURRENCY argCurrency, double argAmouunt, string argLog)
        {
        // Subscribed only while enabled, this rechecks the last computed m_buyPrice against the
        // new balance.
        m_objIndicator.SafeSetActive(NUserManager.HasEnoughMoney(m_buyPrice, false));
        }
    void OnUserDeckChanged(UserDeck argUserDeck)
        {
        // Changes to any deck other than the listed one are ignored.
        if (argUserDeck == null || argUserDeck != m_deckSave) { return; }

        // 변경된 전투 덱에 현재 열려진 덱 아이템이 있다면..
        UIBattleUnitDeployItem[] uiItems = null;
        if (m_uiItemMaker != null)  {
            uiItems = m_uiItemMaker.GetComponentsInChildren<UIBattleUnitDeployItem>();
        }
        if (uiItems != null) {
            // 다시 뒤에서 부터 array를 순서대로 돌아준다
            for (int j = argUserDeck.members.Length-1 ; j >= 0 ; j--) {
                int iUnitID = argUserDeck.members[j];
                if (iUnitID > 0) {
                    for (int i = 0, iMax = uiItems.Length ; i < iMax ; ++i) {
                        if (uiItems[i] != null && uiItems[i].unitID == iUnitID) {
                            uiItems[i].transform.SetAsFirstSibling();
                        }
                    }
                }
            }
        } // if (uiItems != null)
        }

    void OnConquestReadyBattle(UserDeck argDeckHero, UserDeck argDeckCaptain)
        {
        m_objUpEffect.SafeSetActive(false);
        // Old slots are destroyed before new ones are made, so reopening does not stack them.
        Clear();
        SetSlots(argDeckHero,    NConquestUnitData.GetMaxUnitCount(DECK_TYPE.HERO));
        SetSlots(argDeckCaptain, NConquestUnitData.GetMaxUnitCount(DECK_TYPE.CAPTAIN));

        // Set before ListItem, because ListItem(DECK_TYPE) looks up the deck through m_funcGetDeck
        // and would otherwise list nothing.
        m_funcGetDeck   = NConquestManager.GetConquestDeck;
        m_funcReqEquip  = NConquestManager.ReqSetDeck;
        // Sets m_deckSave to the hero deck, which UpdateMaxCount below needs to produce any
        // result.
        ListItem(DECK_TYPE.HERO, m_funcReqEquip);

        Open(DECK_TYPE.HERO);

        int iCount = 0;
        ObEncInt encCount = NConquestManager.GetConquestDeckMaxCount(DECK_TYPE.HERO);
        if (encCount != null) {
            encCount.AddObserver(OnConquestHeroMaxCount);
            // Only the hero count is read now, because the popup opens on the hero tab; the
            // captain count is read when that tab is selected.
            iCount = encCount;
        }

        encCount = NConquestManager.GetConquestDeckMaxCount(DECK_TYPE.CAPTAIN);
        if (encCount != null) {
            encCount.AddObserver(OnConquestCaptainMaxCount);
        }

        UpdateMaxCount(iCount);
        }
    void OnStartStage(IStageData argStage, int argStageNo)
        {
        ReqClose();
        }
    void OnExitStage(IStageData argStage)
        {
        ReqClose();
        }
    void OnSelectedTab(DECK_TYPE argDeckType)
        {
        ListItem(argDeckType, m_funcReqEquip);

        // 덱 최대 수 갱신
        ObEncInt encCount = NConquestManager.GetConquestDeckMaxCount(argDeckType);
        switch (argDeckType) {
            case DECK_TYPE.HERO:
            // The same call serves both deck types, because UpdateMaxCount takes its type from
            // m_deckSave, which ListItem has just set.
            UpdateMaxCount(encCount);
            break;

            case DECK_TYPE.CAPTAIN:
            UpdateMaxCount(encCount);
            break;

            default:
            // Other deck types show a count of 0 and no price.
            SetDeckMaxCount(0, CurrencyAmount.empty);
            break;
        }
        }

    void OnConquestHeroMaxCount(ObEncInt argCount)
        {
        if (m_deckSave == null) { return;}
        // Ignored while the captain deck is listed, so that tab's display is not overwritten with
        // the hero count.
        if (m_deckSave.type != DECK_TYPE.HERO) { return; }

        UpdateMaxCount(argCount);
        if (m_objUpEffect != null) {
            // Deactivating and then reactivating restarts the level-up effect even if it is
            // already showing.
            m_objUpEffect.SetActive(false);
            m_objUpEffect.SetActive(true);
        }
        }
    void OnConquestCaptainMaxCount(ObEncInt argCount)
        {
        if (m_deckSave == null) { return;}
        if (m_deckSave.type != DECK_TYPE.CAPTAIN) { return; }

        UpdateMaxCount(argCount);
        if (m_objUpEffect != null) {
            m_objUpEffect.SetActive(false);
            m_objUpEffect.SetActive(true);
        }
        }

    //--------------------
    //  Life Cycles
    //--------------------
    void OnDisable()
        {
        NUserManager.onMoneyChanged.Delete(OnChangedUserMoney);
        }
    void OnEnable()
        {
        NUserManager.onMoneyChanged.Add(OnChangedUserMoney);
        }
    protected override void OnDestroy()
        {
        UserDeck.onChanged.Delete(OnUserDeckChanged);
        NConquestManager.onReadyBattleUnit.Delete(OnConquestReadyBattle);
        NGameController.onStartStage.Delete(OnStartStage);
        NGameController.onExitStage.Delete(OnExitStage);
        UIBattleUnitDeployTab.selectedTab.DelObserver(OnSelectedTab);

        base.OnDestroy();
        }

    void Start()
        {
        m_objUpEffect.SafeSetActive(false);
        if (m_uiItemMaker != null)  {
            // Saves the list position that ListItem restores before every rebuild.
            m_uiItemMaker.BackupPosition();
        }

        UserDeck.onChanged.Add(OnUserDeckChanged);
        NConquestManager.onReadyBattleUnit.Add(OnConquestReadyBattle);
        NGameController.onStartStage.Add(OnStartStage);
        NGameController.onExitStage.Add(OnExitStage);
        UIBattleUnitDeployTab.selectedTab.AddObserver(OnSelectedTab, true);

        CloseSilently();
        }

    //--------------------
    //  Slot Control
    //--------------------
    [SerializeField] UIUnitSlotDeckItem m_prefabSlotItem;
    [SerializeField] Transform          m_tfSlots;

    public void Clear()
        {
        if (m_tfSlots == null) { return; }

        m_tfSlots.DestroyChildren();
        }
    private void SetSlots(UserDeck argDeck, int argMaxCount)
        {
        if (argDeck == null || m_tfSlots == null) { return; }

        // Creates min(members length, max count) slots. Example: a deck with 5 members and a
        // maximum of 3 gets slots 0, 1 and 2.
        for (int i = 0, iMax = Mathf.Min(argDeck.members.Length, argMaxCount); i < iMax ; ++i) {
            UIUnitSlotDeckItem uiItem = Instantiate<UIUnitSlotDeckItem>(m_prefabSlotItem, m_tfSlots);
            if (uiItem == null) { continue; }

            uiItem.Initialize(argDeck.type, i);
            uiItem.SetDeck(argDeck);
        }
        }
} // class UIBattleUnitDeploy

} // namespace FenbeTia
