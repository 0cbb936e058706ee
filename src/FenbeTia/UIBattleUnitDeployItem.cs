/*
 * One owned unit in the deploy list. Initialize stores the unit id, deck and equip request, fills
 * the icon, and sets the equipped look from the deck's current members. The equip button requests
 * the deck's first empty index through the given function. Unequip removes the member from the
 * deck directly. Every UserDeck.onChanged event for the same deck refreshes the equipped and
 * unequipped objects.
 */
using UnityEngine;
using UnityEngine.UI;
using ObvaTro;

namespace FenbeTia
{
public class UIBattleUnitDeployItem : MonoBehaviour
{
    /// <summary>
    /// Raised when the deck has no empty index to equip into.
    /// </summary>
    public static EventEx.Type      onNotEnoughDeckSlot;

    [SerializeField] UIUnitIcon     m_uiUnitIcon;
    [SerializeField] GameObject[]   m_objEquipped;
    [SerializeField] GameObject[]   m_objUnEquipped;

    int                                             m_iUnitID;
    UserDeck                                        m_deckSave;
    EventEx.Check<bool, DECK_TYPE, int, int>        m_funcReqEquip;
    public int unitID {
        get { return m_iUnitID; }
    }
    //--------------------
    //  Initialize
    //--------------------
    public void Initialize(UserUnit argUnit,
                           UserDeck argDeck,
                           EventEx.Check<bool, DECK_TYPE, int, int> argFuncEquip)
        {
        if (argUnit == null) { return; }

        Unit unit = Unit.GetTableData(argUnit.unitID);
        if (unit == null) { return; }

        m_iUnitID       = argUnit.unitID;
        m_deckSave      = argDeck;
        m_funcReqEquip  = argFuncEquip;

        // The card level stays 0 when the unit has no status data or the user owns no matching
        // card.
        int iCardLevel = 0;
        if (unit.statusData != null) {
            UserUnitCard card = NSkillManager.GetUserUnitCards(unit.statusData.CardtID);
            if (card != null) {
                iCardLevel = card.level;
            }
        }

        if (m_uiUnitIcon != null) {
            m_uiUnitIcon.SetIcon(unit.resourceID);
            m_uiUnitIcon.SetLevel(argUnit.level);
            m_uiUnitIcon.SetUpgrade(iCardLevel);
        }

        // Sets the initial equipped state, because the onChanged subscription only reacts to later
        // changes.
        OnUserDeckChanged(argDeck);
        }

    //--------------------
    //  함수
    //--------------------
    void SetEquipped(int argDeckIndex)
        {
        // A member index of 0 or more means the unit is in the deck; a negative index means it is
        // not.
        bool bVal = (argDeckIndex >= 0) ? true : false;
        m_objEquipped.SetActiveAll(bVal);
        m_objUnEquipped.SetActiveAll(!bVal);
        }
    //--------------------
    //  UI 콜백
    //--------------------
    public void OnClickEquip()
        {
        if (m_deckSave == null) { return; }

        // A negative value means every slot is taken.
        int iIndex = m_deckSave.emptyIndex;
        if (iIndex < 0) {
            // 빈칸이 없다고 알려줌
            onNotEnoughDeckSlot.Call();
            return;
        }

        // 덱에 유닛 장착
        if (m_funcReqEquip != null) {
            m_funcReqEquip(m_deckSave.type, iIndex, m_iUnitID);
        }
        }
    public void OnClickUnEquip()
        {
        if (m_deckSave == null) { return; }

        // A unit that is not in the deck gives a negative index and nothing is removed.
        int iIndex = m_deckSave.GetMemberIndex(m_iUnitID);
        if (iIndex >= 0) {
            // 덱에서 유닛 해제
            m_deckSave.DelMember(iIndex);
        }
        }

    //--------------------
    //  Event Callback
    //--------------------
    void OnUserDeckChanged(UserDeck argUserDeck)
        {
        if (argUserDeck == null || argUserDeck != m_deckSave) { return; }

        SetEquipped(argUserDeck.GetMemberIndex(m_iUnitID));
        }

    //--------------------
    //  life cycle
    //--------------------
    void OnDestroy()
        {
        UserDeck.onChanged.Delete(OnUserDeckChanged);
        }
    void Start()
        {
        UserDeck.onChanged.Add(OnUserDeckChanged);
        }
} // class UIBattleUnitDeployItem
} // namespace FenbeTia
