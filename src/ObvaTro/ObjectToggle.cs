/*
 * A serializable pair of objects shown opposite each other: true activates the on object and
 * deactivates the off object, and false does the reverse.
 */
using System;
using UnityEngine;

namespace ObvaTro
{
	[Serializable]
	public struct ObjectToggle
	{
		[SerializeField]
		private GameObject	m_objOn;
		[SerializeField]
		private GameObject	m_objOff;

		public	void			SetToggle(bool argIsOn)
		{
			m_objOn.SafeSetActive(argIsOn);
			m_objOff.SafeSetActive(!argIsOn);
		}
	}
}
