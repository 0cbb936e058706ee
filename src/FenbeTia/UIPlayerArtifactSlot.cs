/*
 * One equipped-artifact slot that shows the artifact at position m_iSlotIndex of the artifact deck
 * for the selected deck number. Deck changes and selected-deck changes read the ID at that
 * position and pass it to Initialize. Initialize shows the icon and level, or an empty slot when
 * the artifact is not owned. Level-up events for the same ID update only the level badge.
 */
using ObvaTro;
using UnityEngine;
using UnityEngine.UI;

namespace FenbeTia {
  /// <summary>
  /// 장착중인 유물 슬롯을 보여주는 UI 클래스
  /// </summary>
  public class UIPlayerArtifactSlot : MonoBehaviour {
    /// <summary>
    /// Position in the artifact deck that this slot displays.
    /// </summary>
    [SerializeField]
    private int m_iSlotIndex = 0;
    [SerializeField]
    private Image m_imgIcon = null;
    [SerializeField]
    private Text m_txtLevel = null;
    [SerializeField]
    private GameObject m_objLevel = null;

    /// <summary>
    /// Starts at -1 so the first Initialize call goes ahead for any real ID, including 0.
    /// </summary>
    private int m_iArtifactID = -1;

    public void Initialize(int argArtifactID) {
      // Repeated calls with the same ID are skipped. Level changes for that ID therefore arrive
      // only through OnUserArtifactLevelUp.
      if (m_iArtifactID == argArtifactID) {
        return;
      }

      m_iArtifactID = argArtifactID;
      var userArtifact = NSkillManager.GetUserArtifact(argArtifactID);
      Initialize(userArtifact);
    }
    private void Initialize(UserArtifact argUserArtifact) {
      string szIcon = string.Empty;
      int iLevel = 0;
      // A missing artifact or one at level 0 leaves the icon path empty and the level at 0, which
      // shows an empty slot.
      if (argUserArtifact != null && argUserArtifact.level > 0) {
        var artifactData = NArtifact.GetTableData(argUserArtifact.artifactID);
        if (artifactData != null) {
          szIcon = artifactData.icon;
        }

        iLevel = argUserArtifact.level;
      }

      SetIcon(szIcon);
      SetLevel(iLevel);
    }
    private void SetIcon(string argIconPath) {
      if (m_imgIcon == null) {
        return;
      }

      // An empty path hides the icon image instead of loading a sprite.
      if (!string.IsNullOrEmpty(argIconPath)) {
        m_imgIcon.sprite = NResourceManager.LoadSprite(ResourceCategoryType.IconPassiveSkill, argIconPath);
        m_imgIcon.gameObject.SetActive(true);
      } else {
        m_imgIcon.gameObject.SetActive(false);
      }
    }

    private void SetLevel(int argLevel) {
      // Uses the same display rule as the artifact tile: level 1 shows no badge, and level 3 shows
      // "+2".
      var visualLevel = argLevel - 1;  // 기본유물일때는 1이므로 기본값으로 표시
      if (m_txtLevel != null) {
        m_txtLevel.text = visualLevel.ToString("+0");
      }
      m_objLevel.SafeSetActive(visualLevel > 0);
    }

    public void OnClick() {
      var userArtifact = NSkillManager.GetUserArtifact(m_iArtifactID);
      // A click does nothing when the slot's ID has no user artifact, for example an empty slot.
      if (userArtifact == null) {
        return;
      }

      UIPlayerArtifactDetail.RequestOpen(m_iArtifactID);
    }

    private void OnUserArtifactLevelUp(UserArtifact argUserArtifact) {
      if (argUserArtifact == null || argUserArtifact.artifactID != m_iArtifactID) {
        return;
      }

      SetLevel(argUserArtifact.level);
    }
    private void OnDeckChanged(UserDeck argDeck) {
      // Only the artifact deck with the currently selected deck number updates this slot.
      if (argDeck == null || argDeck.type != DECK_TYPE.ARTIFACT || argDeck.ID != NHeroManager.selectedDeckNo) {
        return;
      }

      Initialize(argDeck.GetMember(m_iSlotIndex));
    }
    private void OnSelectedDeckNo(int argDeckNo) {
      // Falls back to ID 0 when no artifact deck is returned.
      int artifactID = 0;
      var userDeck = NHeroManager.GetUserDeck(DECK_TYPE.ARTIFACT, true);
      if (userDeck != null) {
        artifactID = userDeck.GetMember(m_iSlotIndex);
      }

      Initialize(artifactID);
    }

    private void OnDestroy() {
      UserArtifact.onLevelUp.Delete(OnUserArtifactLevelUp);
      UserDeck.onChanged.Delete(OnDeckChanged);
      NHeroManager.selectedDeckNo.Unsubscribe(OnSelectedDeckNo);
    }

    private void Start() {
      UserArtifact.onLevelUp.Add(OnUserArtifactLevelUp);
      UserDeck.onChanged.Add(OnDeckChanged);
      NHeroManager.selectedDeckNo.Subscribe(OnSelectedDeckNo, true);
    }
  }
} // FenbeTia
