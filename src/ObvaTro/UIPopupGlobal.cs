/*
 * Gives each popup type static access to its one live instance, keyed by the generic type T. Awake
 * stores the instance and adds its Open and ReqClose to static request events, and OnDestroy
 * removes them, so callers can open or close the popup without holding a reference. Each generic
 * instantiation has its own statics. The TInfo variant passes data on open and returns the popup
 * from the request. The Arg variants add request events that carry one or two arguments; their
 * default OpenArg ignores the arguments and just opens.
 */
using ObvaTro;

namespace ObvaTro
{
	public class UIPopupGlobal<T> : UIPopupBase where T : UIPopupGlobal<T>
	{
		protected static T					instance;
		public static T						GetPopup()
		{
			return instance;
		}

		private static EventEx.Type<EventEx.On>	onReqOpen;
		public static bool	RequestOpen(EventEx.On onClose = null)
		{
			// Nothing opens until an instance of T has run Awake and added its Open.
			return onReqOpen.Call(onClose);
		}

		private static EventEx.Type		onReqClose;
		public static bool	RequestClose()
		{
			return onReqClose.Call();
		}

		protected override void		OnDestroy()
		{
			base.OnDestroy();

			if (instance == this)
			{
				instance = null;
			}

			onReqOpen.Delete(Open);
			onReqClose.Delete(ReqClose);
		}

		protected override void		Awake()
		{
			base.Awake();

			// The last instance to wake becomes the one GetPopup returns; the equality check in
			// OnDestroy keeps an older instance's destruction from clearing a newer one.
			instance = this as T;

			onReqOpen.Add(Open);
			onReqClose.Add(ReqClose);
		}
	}

	public class UIPopupGlobal<T, TInfo> : UIPopupBase where T : UIPopupGlobal<T, TInfo>
	{
		protected static T					instance;
		public static T						GetPopup()
		{
			return instance;
		}

		private static EventEx.TypeCheck<T, TInfo, EventEx.On>	onReqOpen;
		public static T						RequestOpen(TInfo argInfo, EventEx.On onClose = null)
		{
			return onReqOpen.Call(argInfo, onClose);
		}
		/// <summary>
		/// UIPopupOk overrides this, calls it first to show the popup, and then fills its texts.
		/// </summary>
		public virtual T					Open(TInfo argInfo, EventEx.On onClose = null)
		{
			base.Open(onClose);
			return (this as T);
		}

		private static EventEx.Type		onReqClose;
		public static bool	RequestClose()
		{
			return onReqClose.Call();
		}

		protected override void		OnDestroy()
		{
			base.OnDestroy();

			if (instance == this)
			{
				instance = null;
			}

			onReqOpen.Delete(Open);
			onReqClose.Delete(ReqClose);
		}

		protected override void		Awake()
		{
			base.Awake();

			instance = this as T;

			// Open here is the TInfo overload, which returns this popup as T.
			onReqOpen.Add(Open);
			onReqClose.Add(ReqClose);
		}
	}

	public class UIPopupGlobalArg<T, TArg> : UIPopupGlobal<T> where T : UIPopupGlobalArg<T, TArg>
	{
		private static EventEx.Type<TArg, EventEx.On>	onReqOpenArg;
		public static bool	RequestOpen(TArg arg, EventEx.On onClose = null)
		{
			return onReqOpenArg.Call(arg, onClose);
		}

		protected virtual void		OpenArg(TArg arg, EventEx.On onClose = null)
		{
			// Ignores arg; subclasses override this to use it.
			Open(onClose);
		}

		protected override void		OnDestroy()
		{
			base.OnDestroy();

			onReqOpenArg.Delete(OpenArg);
		}

		protected override void		Awake()
		{
			base.Awake();

			onReqOpenArg.Add(OpenArg);
		}
	}

	public class UIPopupGlobalArg2<T, TArg1, TArg2> : UIPopupGlobalArg<T, TArg1> where T : UIPopupGlobalArg<T, TArg1>
	{
		private static EventEx.Type<TArg1, TArg2, EventEx.On>	onReqOpenArg2;
		public static bool	RequestOpen(TArg1 arg1, TArg2 arg2, EventEx.On onClose = null)
		{
			return onReqOpenArg2.Call(arg1, arg2, onClose);
		}

		/// <summary>
		/// Ignores both arguments and just opens.
		/// </summary>
		protected virtual void		OpenArg(TArg1 arg1, TArg2 arg2, EventEx.On onClose = null)
		{
			Open(onClose);
		}

		protected override void		OnDestroy()
		{
			base.OnDestroy();

			onReqOpenArg2.Delete(OpenArg);
		}

		protected override void		Awake()
		{
			base.Awake();

			onReqOpenArg2.Add(OpenArg);
		}
	}
}
