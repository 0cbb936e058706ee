/*
 * Popup that shows one artifact's details and sends buy, level-up, equip and unequip requests to
 * NSkillManager. Open runs Initialize before the base open. Initialize reads the table row and the
 * user's artifact and fills ownership, level, prices and description. The click handlers only send
 * requests and do not change the view themselves. The view is refreshed when the UserArtifact buy
 * and level-up events arrive for the same artifact ID. Those events also restart a 3-second
 * effect, tracked in m_coEffect.
 */
using System.Collections;
using ObvaTro;
using UnityEngine;
using UnityEngine.UI;

namespace FenbeTia {
  /// <summary>
  /// 유물 상세 보기 UI
  /// </summary>
  public class UIPlayerArtifactDetail : UIPopupGlobal<UIPlayerArtifactDetail, int> {
    [SerializeField]
    private UIPlayerArtifactItem m_uiArtifactItem;
    [SerializeField]
    private UICurrencyAmount m_uiBuyPrice = null;
    [SerializeField]
    private UICurrencyAmount[] m_uiLevelUpPrices = null;
    [SerializeField]
    private Text m_txtName;
    [SerializeField]
    private Text m_txtDesc;
    [SerializeField]
    private Button m_btnLevelUp;
    [SerializeField]
    private GameObject m_objMaxLevel;
    [SerializeField]
    private GameObject m_objOwned;
    [SerializeField]
    private GameObject m_objNotOwned;
    [SerializeField]
    private GameObject m_objLevelUpFx;
    /// <summary>
    /// Used with string.Format and one argument, the displayed level. An empty value turns off the
    /// level suffix on the name.
    /// </summary>
    [SerializeField]
    private string m_szLevelFormat = string.Empty;

    /// <summary>
    /// Set only after the table lookup succeeds. The click handlers send this ID, and the event
    /// handlers compare against it.
    /// </summary>
    private int m_iArtifactID;
    /// <summary>
    /// Handle of the running level-up effect coroutine, or null when no effect is running.
    /// </summary>
    private Coroutine m_coEffect;

    public void Initialize(int argUserArtifactID) {
      NArtifact artifactData = NArtifact.GetTableData(argUserArtifactID);
      if (artifactData == null) {
        return;
      }

      m_iArtifactID = argUserArtifactID;

      // Ownership requires a level above 0. A missing user artifact and a level-0 artifact are
      // both shown as not owned, with level 0.
      bool bOwned = false;
      int iLevel = 0;
      var userArtifact = NSkillManager.GetUserArtifact(argUserArtifactID);
      if (userArtifact != null && userArtifact.level > 0) {
        bOwned = true;
        iLevel = userArtifact.level;
      }

      if (m_uiArtifactItem != null) {
        m_uiArtifactItem.Initialize(artifactData, iLevel);
      }

      SetOwned(bOwned);
      SetLevel(artifactData, iLevel);

      if (m_uiBuyPrice != null) {
        m_uiBuyPrice.SetAmount(artifactData.buyPrice);
      }

      // Cancels any effect still playing for a previously shown artifact.
      StopLevelUpEffect();
    }

    private void SetLevel(NArtifact argArtifactData, int argLevel) {
      if (argArtifactData == null) {
        return;
      }

      if (m_txtName != null) {
        // Level 1 is the base artifact and shows no suffix. For example, level 3 gives visualLevel
        // 2, so the name becomes the name followed by the format applied to 2. Levels 0 and 1 show
        // the plain name.
        var visualLevel = argLevel - 1;  // 기본유물일때는 1이므로 기본값으로 표시
        if (!string.IsNullOrEmpty(m_szLevelFormat) && visualLevel > 0) {
          m_txtName.SetLocalizedTextFormat(argArtifactData.name, "{0} " + string.Format(m_szLevelFormat, visualLevel));
        } else {
          m_txtName.SetLocalizedText(argArtifactData.name);
        }
      }

      // Price slot i shows prices[i], and slots beyond the list are hidden. For example, with 3
      // slots and 2 prices the third slot is hidden. With null prices every slot is hidden.
      var prices = argArtifactData.GetUpgradePrices(argLevel);
      if (m_uiLevelUpPrices != null) {
        for (int i = 0, iCount = m_uiLevelUpPrices.Length; i < iCount; i++) {
          if (m_uiLevelUpPrices[i] == null) {
            continue;
          }

          if (prices != null && i < prices.Count) {
            m_uiLevelUpPrices[i].SetAmount(prices[i]);
            m_uiLevelUpPrices[i].gameObject.SetActive(true);
          } else {
            m_uiLevelUpPrices[i].gameObject.SetActive(false);
          }
        }
      }

      // The description options are filled in for the given level, so the text changes as the
      // artifact levels up.
      m_txtDesc.SetOptionDescription(argArtifactData.desc, argArtifactData.optionList, argLevel);

      if (m_uiArtifactItem != null) {
        m_uiArtifactItem.SetLevel(argLevel);
      }

      // Reaching maxLevel swaps the level-up button for the max-level marker.
      bool bMaxLevel = argLevel >= argArtifactData.maxLevel;
      m_objMaxLevel.SafeSetActive(bMaxLevel);
      m_btnLevelUp.SafeSetActive(!bMaxLevel);
    }

    private void SetOwned(bool argIsOwned) {
      m_objOwned.SafeSetActive(argIsOwned);
      m_objNotOwned.SafeSetActive(!argIsOwned);
    }

    public override UIPlayerArtifactDetail Open(int argInfo, EventEx.On onClose = null) {
      Initialize(argInfo);
      // Content is filled before the base open, so the popup never shows the previous artifact's
      // data.
      return base.Open(argInfo, onClose);
    }

    private void StopLevelUpEffect() {
      // Stops the coroutine before hiding the effect so that a running coroutine cannot switch the
      // effect off later by itself.
      if (m_coEffect != null) {
        StopCoroutine(m_coEffect);
        m_coEffect = null;
      }

      if (m_objLevelUpFx != null) {
        m_objLevelUpFx.SetActive(false);
      }
    }
    /// <summary>
    /// Turning the effect off and then on reactivates it even when it is already active, so it
    /// replays. After 3 seconds it is hidden and the handle is cleared.
    /// </summary>
    private IEnumerator CoShowLevelUpEffect() {
      if (m_objLevelUpFx != null) {
        m_objLevelUpFx.SetActive(false);
        m_objLevelUpFx.SetActive(true);
      }
      yield return new WaitForSeconds(3f);
      if (m_objLevelUpFx != null) {
        m_objLevelUpFx.SetActive(false);
      }

      m_coEffect = null;
    }

    public void OnClickLevelUp() {
      // Only sends the request. The level shown changes when OnUserArtifactLevelUp receives the
      // result.
      NSkillManager.ReqLevelUpUserArtifact(m_iArtifactID);
    }
    public void OnClickBuy() {
      NSkillManager.ReqBuyUserArtifact(m_iArtifactID);
    }
    public void OnClickEquip() {
      NSkillManager.ReqEquipUserArtifact(m_iArtifactID);
    }
    public void OnClickUnequip() {
      NSkillManager.ReqUnequipUserArtifact(m_iArtifactID);
    }

    private void OnUserArtifactLevelUp(UserArtifact argUserArtifact) {
      // Events for any other artifact are ignored. The level is reread from the event and the
      // effect is restarted from the beginning.
      if (argUserArtifact == null || argUserArtifact.artifactID != m_iArtifactID) {
        return;
      }

      SetLevel(NArtifact.GetTableData(argUserArtifact.artifactID), argUserArtifact.level);
      StopLevelUpEffect();
      m_coEffect = StartCoroutine(CoShowLevelUpEffect());
    }
    private void OnUserArtifactBuy(UserArtifact argUserArtifact) {
      if (argUserArtifact == null || argUserArtifact.artifactID != m_iArtifactID) {
        return;
      }

      // A successful purchase switches the view to owned, updates the level and plays the same
      // effect as a level-up.
      SetOwned(true);
      SetLevel(NArtifact.GetTableData(argUserArtifact.artifactID), argUserArtifact.level);
      StopLevelUpEffect();
      m_coEffect = StartCoroutine(CoShowLevelUpEffect());
    }

    protected override void OnDestroy() {
      base.OnDestroy();

      // Removes both handlers registered in Start, so the static events no longer reach this
      // destroyed popup.
      UserArtifact.onBuy.Delete(OnUserArtifactBuy);
      UserArtifact.onLevelUp.Delete(OnUserArtifactLevelUp);
    }

    /// <summary>
    /// Handlers are registered before the popup is closed silently, so they keep listening while
    /// the popup is hidden.
    /// </summary>
    private void Start() {
      UserArtifact.onBuy.Add(OnUserArtifactBuy);
      UserArtifact.onLevelUp.Add(OnUserArtifactLevelUp);

      CloseSilently();
    }
  }
} // FenbeTia
