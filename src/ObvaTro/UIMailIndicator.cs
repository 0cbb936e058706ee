/*
 * Shows the mail count from FirebaseCloudMailBox. It also reads userMails once in Start, so the
 * count is right before the first event. A null list counts as zero.
 */
using System.Collections.Generic;
using static ObvaTro.EventEx;

namespace ObvaTro
{
	public class UIMailIndicator : UIBaseIndicator
	{
		private void OnUserMailList(List<FirebaseMailData> argMails)
		{
			int iCount = 0;
			if( argMails != null )
				iCount = argMails.Count;

			UpdateCount(iCount);
		}

		private void OnDestroy()
		{
			FirebaseCloudMailBox.onUserMailList.Delete(OnUserMailList);
		}

		private void Start()
		{
			FirebaseCloudMailBox.onUserMailList.Add(OnUserMailList);

			OnUserMailList(FirebaseCloudMailBox.userMails);
		}
	}
}
