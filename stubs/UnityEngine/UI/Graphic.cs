// Stand-in for UnityEngine.UI's Graphic, Text, Image, RawImage and VertexHelper (the Unity engine is not
// available here): they keep what the game sets on them; nothing is drawn. Text measures its preferred
// size from the characters and the font size.
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace UnityEngine.UI
{
	/// <summary>The mesh a Graphic builds in OnPopulateMesh.</summary>
	public class VertexHelper
	{
		private readonly List<Vector3> m_positions = new List<Vector3>();
		private readonly List<int> m_indices = new List<int>();

		public int currentVertCount => m_positions.Count;
		public int currentIndexCount => m_indices.Count;

		public void Clear() { m_positions.Clear(); m_indices.Clear(); }
		public void AddVert(Vector3 position) { m_positions.Add(position); }
		public void AddTriangle(int idx0, int idx1, int idx2) { m_indices.Add(idx0); m_indices.Add(idx1); m_indices.Add(idx2); }
	}

	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : MonoBehaviour
	{
		[SerializeField] private Color m_Color = Color.white;
		public virtual Color color { get { return m_Color; } set { m_Color = value; } }
		public RectTransform rectTransform => transform as RectTransform;

		private bool m_verticesDirty = true;
		private readonly VertexHelper m_vertexHelper = new VertexHelper();

		public virtual void SetMaterialDirty() { }
		public virtual void SetVerticesDirty() { m_verticesDirty = true; }

		/// <summary>Builds the mesh again if the vertices were marked dirty; returns it.</summary>
		public VertexHelper Rebuild()
		{
			if (m_verticesDirty)
			{
				m_verticesDirty = false;
				OnPopulateMesh(m_vertexHelper);
			}
			return m_vertexHelper;
		}

		/// <summary>A plain quad over the rect.</summary>
		protected virtual void OnPopulateMesh(VertexHelper vh)
		{
			vh.Clear();
			Rect r = rectTransform != null ? rectTransform.rect : new Rect(0, 0, 0, 0);
			vh.AddVert(new Vector3(r.xMin, r.yMin, 0));
			vh.AddVert(new Vector3(r.xMin, r.yMax, 0));
			vh.AddVert(new Vector3(r.xMax, r.yMax, 0));
			vh.AddVert(new Vector3(r.xMax, r.yMin, 0));
			vh.AddTriangle(0, 1, 2);
			vh.AddTriangle(2, 3, 0);
		}
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic
	{
		[SerializeField] private string m_Text = string.Empty;
		public virtual string text { get { return m_Text; } set { m_Text = value ?? string.Empty; SetVerticesDirty(); } }
		public Font font;
		public int fontSize = 14;
		public float lineSpacing = 1f;
		public bool supportRichText = true;
		public bool resizeTextForBestFit;
		public HorizontalWrapMode horizontalOverflow = HorizontalWrapMode.Wrap;

		// Glyphs are taken as half as wide as the font size, lines as high as it (times the spacing).
		private string[] Lines()
		{
			string s = supportRichText ? Regex.Replace(m_Text, "<[^>]*>", string.Empty) : m_Text;
			return s.Split('\n');
		}
		public float preferredWidth
		{
			get
			{
				int longest = 0;
				foreach (var line in Lines()) longest = Mathf.Max(longest, line.Length);
				return longest * fontSize * 0.5f;
			}
		}
		public float preferredHeight => Lines().Length * fontSize * lineSpacing;
	}

	public class Image : MaskableGraphic
	{
		public Sprite sprite;
		private float m_FillAmount = 1f;
		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); SetVerticesDirty(); } }

		/// <summary>Sizes the rect to the sprite's own size.</summary>
		public void SetNativeSize()
		{
			if (sprite != null && rectTransform != null)
				rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
		}
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture;
	}
}
