/*
 * Mail entry that shows its attachments as reward items. Each attachment is converted to a
 * currency amount, and only non-empty amounts get a child item.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using String = System.String;
using Object = UnityEngine.Object;
using ObvaTro;

namespace FenbeTia
{
	public class UIMailItem : ObvaTro.UIMailBoxItem
	{
		[SerializeField] UIDialogRewardItemMaker m_itemMaker;

		DateTime m_dateExpire = DateTime.MaxValue;

		protected override void SetAttachment(IEnumerable<ObvaTro.IAttachment> attachments)
		{
			if (m_itemMaker == null) return;

			// Old children are cleared first so that repeated calls don't stack items.
			m_itemMaker.ClearChildren();

			var attachmentEnumerator = attachments.GetEnumerator();
			while (attachmentEnumerator.MoveNext())
			{
				var curAtt = NMailManager.GetCurrencyAmount(attachmentEnumerator.Current);

				if(!curAtt.isEmpty)
				{
					var addItem = m_itemMaker.CreateChild();
					if (addItem != null) addItem.Initialize(curAtt);
				}
			}
		}

	}
}
