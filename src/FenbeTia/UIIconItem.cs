/*
 * Loads a sprite by resource category and path into the assigned icon image, and does nothing when
 * no image is assigned.
 */
using UnityEngine;

using UnityEngine.UI;


namespace FenbeTia
{
	public class UIIconItem : MonoBehaviour
	{
		#region UIUnityObject
		[SerializeField]
		private Image m_imgIcon;
		#endregion // UIUnityObject

		#region Methods

		public void Initialize(ResourceCategoryType argResType, string argPath)
		{
			if (m_imgIcon == null)
			{
				return;
			}

			m_imgIcon.sprite = NResourceManager.LoadSprite(argResType, argPath);
		}

		#endregion // Methods
	}
}
