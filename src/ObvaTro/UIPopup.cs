/*
 * Named popups kept in a static registry. InitPopup reuses a live registered instance by moving it
 * under the parent, putting it on top and showing it, or it instantiates the prefab and registers
 * its component under the name. Static helpers query and close popups by name. ClosePopup hides
 * the object and clears its UI handle, and OnDestroy removes the entry for the popup's name.
 */
using System.Collections.Generic;
using UnityEngine;
using ObvaTro;

namespace ObvaTro
{
	public class UIPopup : UIWindowComponent
	{
		/// <summary>
		/// Holds one instance per name; ClearPopup empties the map without destroying any objects.
		/// </summary>
		static Dictionary<string, UIPopup>	s_dicPopUp	= new Dictionary<string, UIPopup>();
		public static void	ClearPopup()
		{
			s_dicPopUp.Clear();
		}
		public static bool	IsPopupOpened(string popupName)
		{
			UIPopup	obj	= null;
			s_dicPopUp.TryGetValue(popupName, out obj);
			// Unknown names give false because TryGetValue leaves obj null, and a destroyed Unity
			// object also compares equal to null.
			if (obj != null && obj.isOpened)	return true;
			return false;
		}

		public static void	ClosePopup(string popupName)
		{
			UIPopup	obj = null;
			s_dicPopUp.TryGetValue(popupName, out obj);
			if (obj != null)	obj.ClosePopup();
		}

		[SerializeField]
		protected UIHandlePopup	m_uiPopup;

		[SerializeField]
		private string			m_szPopupName	= string.Empty;

		protected static T		InitPopup<T>(GameObject prefab, string popupName, Transform parent) where T : UIPopup
		{
			UIPopup	obj = null;
			// The null check also catches an entry whose object was destroyed; that name then gets
			// a new instance, and its entry is overwritten.
			if (s_dicPopUp.TryGetValue(popupName, out obj) && obj != null)
			{
				obj.transform.SetParent(parent, false);
				obj.transform.SetAsLastSibling();
				obj.gameObject.SetActive(true);
			}
			else
			{
				GameObject	objUGUI	= Instantiate(prefab);
				objUGUI.transform.SetParent(parent, false);
				obj	= (UIPopup)objUGUI.GetComponent<T>();
				if (obj != null)
				{
					obj.m_szPopupName		= popupName;
					s_dicPopUp[popupName]	= obj;
				}
				else
				{
					// A prefab without T registers nothing, its instance stays in the scene, and
					// the method returns null.
					DebugEmpty.Log("UIPopup component is missing! please check Prefab");
				}
			}

			return (obj as T);
		}

		protected virtual void		Clear()
		{
			m_uiPopup.ClearUIHandle();
		}

		public void					ClosePopup()
		{
			gameObject.SetActive(false);
			Clear();
		}

		public bool					isOpened
		{
			get
			{
				return gameObject.activeSelf;
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			s_dicPopUp.Remove(m_szPopupName);
		}
	}
}
