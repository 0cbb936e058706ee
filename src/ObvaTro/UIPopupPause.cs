/*
 * Popup that pauses time while open and opens itself when TimeManager raises its time-out event;
 * Start hides it first and then subscribes to that event.
 */
namespace ObvaTro
{
	public class UIPopupPause : UIPopupBase
	{
		/// <summary>
		/// This handler is separate from the base class's private one, which only m_bPauseOnOpen
		/// drives.
		/// </summary>
		private	TimeManager.PauseHandler	m_pauseHandler;

		public override void Open(EventEx.On onClose)
		{
			m_pauseHandler.Pause();

			base.Open(onClose);
		}

		public override void Close()
		{
			m_pauseHandler.Resume();

			base.Close();
		}

		protected virtual void OnTimeOut()
		{
			Open();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			TimeManager.onTimeOut.Delete(OnTimeOut);
		}

		private void Start()
		{
			CloseSilently();

			TimeManager.onTimeOut.Add(OnTimeOut);
		}
	}
}
