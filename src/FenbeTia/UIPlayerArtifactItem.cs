/*
 * One artifact tile that shows the icon, a level badge, equipped and unequipped markers and an
 * indicator. Clicking it opens the detail popup. Initialize with only table data looks up the
 * user's level first. Afterwards the tile updates itself from artifact level-up and buy events. It
 * also updates from changes to the artifact deck for the currently selected deck number, and from
 * changes of that number.
 */
using ObvaTro;
using UnityEngine;
using UnityEngine.UI;

namespace FenbeTia {
  /// <summary>
  /// 유물 하나를 보여주는 UI 클래스
  /// </summary>
  public class UIPlayerArtifactItem : MonoBehaviour {
    [SerializeField] private Image m_imgIcon = null;
    [SerializeField] private Text m_txtLevel = null;
    [SerializeField] private GameObject m_objLevel = null;
    [SerializeField] private GameObject m_objEquipped = null;
    [SerializeField] private GameObject m_objUnEquipped = null;
    [SerializeField] private UIIndicatorArtifact m_uiIndicator = null;

    /// <summary>
    /// Table ID of the artifact shown. It is used to filter events, to check deck membership and to
    /// open the detail popup.
    /// </summary>
    private int m_iUserArtifactID;

    public void Initialize(NArtifact argArtifactData) {
      if (argArtifactData == null) {
        return;
      }

      // An artifact the user does not own, or one at level 0, is shown at level 0.
      int iLevel = 0;
      var userArtifact = NSkillManager.GetUserArtifact(argArtifactData.Id);
      if (userArtifact != null && userArtifact.level > 0) {
        iLevel = userArtifact.level;
      }

      Initialize(argArtifactData, iLevel);
    }
    public void Initialize(NArtifact argArtifactData, int argLevel) {
      if (argArtifactData == null) {
        return;
      }
      m_iUserArtifactID = argArtifactData.Id;

      SetIcon(argArtifactData.icon);
      SetLevel(argLevel);
      // The equipped marker reflects whether this artifact is a member of the current artifact
      // deck.
      SetEquipped(NHeroManager.GetUserDeck(DECK_TYPE.ARTIFACT));

      if (m_uiIndicator != null) {
        m_uiIndicator.SetArtifact(m_iUserArtifactID);
      }
    }

    public void SetIcon(string argIconPath) {
      if (m_imgIcon != null) {
        m_imgIcon.sprite = NResourceManager.LoadSprite(ResourceCategoryType.IconPassiveSkill, argIconPath);
      }
    }
    public void SetLevel(int argLevel) {
      // Level 1 shows no badge, and level 4 shows "+3". The badge object is active only when
      // visualLevel is above 0.
      var visualLevel = argLevel - 1;  // 기본유물일때는 1이므로 기본값으로 표시
      if (m_txtLevel != null) {
        // The custom format "+0" puts a plus sign before the number, for example 3 becomes "+3".
        m_txtLevel.text = visualLevel.ToString("+0");
      }
      m_objLevel.SafeSetActive(visualLevel > 0);
    }
    public void SetEquipped(UserDeck argDeck) {
      bool bEquipped = false;
      if (argDeck != null) {
        // A null deck counts as not equipped.
        bEquipped = argDeck.IsMember(m_iUserArtifactID);
      }
      SetEquipped(bEquipped);
    }
    public void SetEquipped(bool argIsEquipped) {
      m_objEquipped.SafeSetActive(argIsEquipped);
      m_objUnEquipped.SafeSetActive(!argIsEquipped);
    }

    public void OnClick() {
      UIPlayerArtifactDetail.RequestOpen(m_iUserArtifactID);
    }

    private void OnUserArtifactLevelUp(UserArtifact argUserArtifact) {
      if (argUserArtifact == null || argUserArtifact.artifactID != m_iUserArtifactID) {
        return;
      }

      SetLevel(argUserArtifact.level);
    }
    /// <summary>
    /// A purchase only updates the level. Equip state changes come through the deck events.
    /// </summary>
    private void OnUserArtifactBuy(UserArtifact argUserArtifact) {
      if (argUserArtifact == null || argUserArtifact.artifactID != m_iUserArtifactID) {
        return;
      }

      SetLevel(argUserArtifact.level);
    }
    private void OnDeckChanged(UserDeck argDeck) {
      // Only changes to the artifact deck with the currently selected deck number affect the
      // marker. Other decks are ignored.
      if (argDeck == null || argDeck.type != DECK_TYPE.ARTIFACT || argDeck.ID != NHeroManager.selectedDeckNo) {
        return;
      }

      SetEquipped(argDeck);
    }
    /// <summary>
    /// A change of the selected deck number rechecks membership against the artifact deck.
    /// </summary>
    private void OnSelectedDeckNo(int argDeckNo) {
      var userDeck = NHeroManager.GetUserDeck(DECK_TYPE.ARTIFACT, true);
      SetEquipped(userDeck);
    }

    /// <summary>
    /// Removes all four registrations made in Start.
    /// </summary>
    private void OnDestroy() {
      UserArtifact.onLevelUp.Delete(OnUserArtifactLevelUp);
      UserArtifact.onBuy.Delete(OnUserArtifactBuy);
      UserDeck.onChanged.Delete(OnDeckChanged);
      NHeroManager.selectedDeckNo.Unsubscribe(OnSelectedDeckNo);
    }

    /// <summary>
    /// Subscribed in Start, so a tile created by the maker listens for changes on its own without
    /// the list pushing updates to it.
    /// </summary>
    private void Start() {
      UserArtifact.onLevelUp.Add(OnUserArtifactLevelUp);
      UserArtifact.onBuy.Add(OnUserArtifactBuy);
      UserDeck.onChanged.Add(OnDeckChanged);
      NHeroManager.selectedDeckNo.Subscribe(OnSelectedDeckNo, true);
    }
  }
} // FenbeTia
