using ObvaTro;

namespace FenbeTia {
  /// <summary>
  /// 유물 하나를 보여주기 위한 Maker
  /// </summary>
  public class UIPlayerArtifactItemMaker : ChildMakerBehaviour<UIPlayerArtifactItem> {
  }
} // FenbeTia
