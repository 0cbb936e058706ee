/*
 * Keeps every cloud value registered in static events so that one static request saves or loads
 * all of them, and defers per-value initialization until ReqInitialize. Each instance refuses to
 * save until it has been loaded once, so stored data is not overwritten by unloaded values.
 */
namespace ObvaTro.CloudOnce 
{
	public abstract class CloudValue
	{
		public static bool isInitialized { get; private set; }

		protected static EventEx.Type onInitialized = new EventEx.Type();
		private static EventEx.Type onCommitCloud = new EventEx.Type();
		private static EventEx.Type onPullCloud = new EventEx.Type();
		private static EventEx.Type onPushLocal = new EventEx.Type();
		private static EventEx.Type onPullLocal = new EventEx.Type();
		
		private bool m_bLoaded = false;
		
		public abstract string key { get; }
		
		public bool isLoaded {
			get {
				return m_bLoaded;
			}
		}
		
		public CloudValue()
		{
			// Each new instance adds its four handlers, so every Req* call reaches every live
			// instance.
			onCommitCloud.Add(SaveCloud);
			onPullCloud.Add(LoadCloud);
			onPushLocal.Add(SaveLocal);
			onPullLocal.Add(LoadLocal);
		}
		
		public void SaveCloud()
		{
			if (m_bLoaded == false)
			{
				DebugEmpty.LogWarningFormat("CloudValue.SaveCloud() is failed! not loaded yet : key = {0}", key);
				return;
			}
			
			CommitCloud();
		}
		
		public void LoadCloud()
		{
			// The flag is set before pulling, so saves are allowed afterward even if the pull
			// yields only the default.
			m_bLoaded = true;
			PullCloud();
		}
		
		public void SaveLocal()
		{
			if (m_bLoaded == false)
			{
				DebugEmpty.LogWarningFormat("CloudValue.SaveLocal() is failed! not loaded yet : key = {0}", key);
				return;
			}
			
			PushLocal();
		}
		
		public void LoadLocal()
		{
			m_bLoaded = true;
			PullLocal();
		}
		
		~CloudValue()
		{
			onCommitCloud.Delete(SaveCloud);
			onPullCloud.Delete(LoadCloud);
			onPushLocal.Delete(SaveLocal);
			onPullLocal.Delete(LoadLocal);
		}

		protected abstract void CommitCloud();
		
		protected abstract void PullCloud();
		
		protected abstract void PushLocal();

		protected abstract void PullLocal();

		public static void ReqInitialize()
		{
			if (isInitialized == true)
			{
				return;
			}
			isInitialized = true;
			
			onInitialized.Call();
			// Queued initializers are cleared after running, and isInitialized stops later calls,
			// so each runs once.
			onInitialized.DeleteAll();
		}
		
		public static void ReqCommitCloud()
		{
			onCommitCloud.Call();
		}
		
		public static void ReqPullCloud()
		{
			onPullCloud.Call();
		}
		
		public static void ReqPushLocal()
		{
			onPushLocal.Call();
		}
		
		public static void ReqPullLocal()
		{
			onPullLocal.Call();
		}
	}
	
	public abstract class CloudValue<T> : CloudValue
	{
		public abstract T value { get; set; }

		public abstract void Initialize(string key, PersistenceType type, T value, T defaultValue);

		public CloudValue(string key, PersistenceType type, T newValue, T defaultValue)
		{
			// After ReqInitialize has run, setup happens now; before then it is queued in
			// onInitialized and applied on the first ReqInitialize.
			if (isInitialized == true)
			{
				Initialize(key, type, newValue, defaultValue);
			}
			else
			{
			onInitialized.Add(()=>{
				Initialize(key, type, newValue, defaultValue);
			});
			}
		}
		
		public void SetValue(T newValue)
		{
			value = newValue;
			
			// Calls PushLocal directly, so unlike SaveLocal it writes even when the value was
			// never loaded.
			PushLocal();
		}
	}
}
