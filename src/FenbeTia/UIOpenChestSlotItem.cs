/*
 * Fills one row with an equipment item's name, icon and option description, all looked up from the
 * equipment table by the item's equip ID. It also declares a child-maker type with an empty body.
 */
using ObvaTro;
using UnityEngine;
using UnityEngine.UI;

namespace FenbeTia {
  /// <summary>
  /// 장비 상자에서 아이템 한 줄을 보여주는 UI 클래스
  /// </summary>
  public class UIOpenChestSlotItem : MonoBehaviour {
    [SerializeField]
    private UIItemIcon m_uiIcon;
    [SerializeField]
    private Text m_txtName;
    [SerializeField]
    private Text m_txtDesc;

    /// <summary>
    /// A null item or an equip ID with no table row returns before any field is touched, so the row
    /// keeps whatever it showed before.
    /// </summary>
    public void SetEquipItem(UserEquipItem argEquipItem) {
      if (argEquipItem == null) {
        return;
      }

      var equipData = EquipItemData.GetTableData(argEquipItem.equipID);
      if (equipData == null) {
        return;
      }

      if (m_txtName != null) {
        m_txtName.text = equipData.itemName;
      }

      if (m_uiIcon != null) {
        m_uiIcon.SetEquipItem(equipData, EQUIP_TYPE.NONE);
      }

      if (m_txtDesc != null) {
        // The description is built from the item's own option IDs at its upgrade level, so the
        // same equipment shows different text at different upgrades.
        string szDesc = argEquipItem.optionIDs.GetOptionDescription(argEquipItem.upgrade);
        m_txtDesc.SetLocalizedText(szDesc);
      }
    }
  }

  /// <summary>
  /// 장비 상자에서 나온 아이템을 보여주기 위한 Maker
  /// </summary>
  public class UIOpenChestSlotMaker : ChildMakerBehaviour<UIOpenChestSlot> {
  }
} // FenbeTia
