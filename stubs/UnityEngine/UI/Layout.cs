// Stand-in for UnityEngine.UI's layout groups and CanvasScaler (the Unity engine is not available here):
// they keep the settings the game reads and writes; no layout pass runs.
namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class LayoutGroup : MonoBehaviour { }

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		public float spacing;
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

	public class GridLayoutGroup : LayoutGroup
	{
		public enum Corner { UpperLeft = 0, UpperRight = 1, LowerLeft = 2, LowerRight = 3 }

		public Corner startCorner = Corner.UpperLeft;
		public Vector2 cellSize = new Vector2(100, 100);
		public Vector2 spacing = Vector2.zero;
	}

	public class CanvasScaler : MonoBehaviour
	{
		public Vector2 referenceResolution = new Vector2(800, 600);
		/// <summary>0 matches the width, 1 the height.</summary>
		public float matchWidthOrHeight;
	}
}
