/*
 * A Graphic that never marks itself dirty and produces an empty mesh, so it draws nothing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ObvaTro
{
	public class UIGraphic : Graphic
	{
		#region Graphic
		public override void SetMaterialDirty()
		{
		}

		public override void SetVerticesDirty()
		{
		}

		protected override void OnPopulateMesh(VertexHelper vh)
		{
			vh.Clear();
		}
		#endregion
	}
}
