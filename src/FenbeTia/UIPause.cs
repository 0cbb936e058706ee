/*
 * A pause popup whose exit button either stops auto play and fails a running battle or leaves the
 * stage, then closes.
 */
using ObvaTro;


using UnityEngine;

using UnityEngine.UI;


namespace FenbeTia
{
	public class UIPause : UIPopupGlobal<UIPause>
	{
		#region Methods
		public void OnClickExit()
		{
			if (NGameController.IsBattleStarted)
			{
				NUserManager.StopAutoPlay();
				NGameController.ReqStageFail();
			}
			else
			{
				NGameController.ReqExitStage();
			}
			Close();
		}

		void Start()
		{
			CloseSilently();
		}
		#endregion // Methods
	}
}
