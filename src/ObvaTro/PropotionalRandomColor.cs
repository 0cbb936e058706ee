/*
 * A serializable gradient of weighted colors. GetColor finds the band for a 0..1 position and
 * blends between neighboring entries, with each color placed at its running weight total.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ObvaTro
{
	[System.Serializable]
	public class ColorValue : ProportionalValue<Color>
	{
		public ColorValue(float newProp, Color newValue)
			: base(newProp, newValue)
		{
		}
	}

	[System.Serializable]
	public class ColorCalculator : PropotionalValueGroup<Color, ColorValue>
	{
		[SerializeField]
		private List<ColorValue> m_lstColors = new List<ColorValue>();

		public override List<ColorValue> listValues { get { return m_lstColors; } set { m_lstColors = value; } }

		public override IEnumerator<ColorValue> GetValueEnumerator()
		{
			return this.listValues.GetEnumerator();
		}

		public Color GetColor(float fProgress)
		{
			if (listValues == null)
			{
				return Color.white;
			}

			var iColorCount = listValues.Count - 1;
			var iIndex = GetIndex01(fProgress);
			// An empty list yields index -1 and so default(Color) from GetValue(0). Index 0 or the
			// last index returns that color unblended.
			if (iIndex <= 0)
			{
				return GetValue(0);
			}
			else if (iIndex >= iColorCount)
			{
				return GetValue(iColorCount);
			}

			var posCur = GetValueInfo(iIndex - 1);
			var posNext = GetValueInfo(iIndex);
			// Weights 1, 2, 1 give running totals 1, 3, 4. Progress 0.5 is position 2, which is
			// index 1, and blends entry 0 into entry 1 at (2 - 1) / (3 - 1) = 0.5.
			return Color.Lerp(posCur.value, posNext.value
				, (fProgress * totalProportion).GetProgress(posCur.accumProportion, posNext.accumProportion));
		}
	}
}
