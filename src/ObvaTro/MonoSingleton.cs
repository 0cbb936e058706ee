using UnityEngine;

namespace ObvaTro
{
    /// <summary>
    /// One live instance per T, kept across scene loads. Instance is never created on demand: with
    /// no live object it is null, which callers such as LogManager and NArcherManager test for.
    /// </summary>
    public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
    {
        private static T s_instance;

        public static T Instance
        {
            get
            {
                // A subclass with its own Awake (NetworkStatus, MessageDispatcher) hides the one
                // below, so its object is looked up on first use instead.
                if (s_instance == null)
                    s_instance = FindObjectOfType<T>();
                return s_instance;
            }
        }

        public static bool IsInstantiated
        {
            get { return s_instance != null; }
        }

        protected virtual void OnAwake() { }

        /// <summary>
        /// Runs when the live instance is destroyed, which includes the application's quit.
        /// </summary>
        protected virtual void OnQuit() { }

        private void Awake()
        {
            // A second copy, as when the title scene is loaded again, removes itself and the
            // first one stays.
            if (s_instance != null && s_instance != this)
            {
                Destroy(this);
                return;
            }

            s_instance = (T)this;
            DontDestroyOnLoad(gameObject);
            OnAwake();
        }

        private void OnDestroy()
        {
            if (s_instance != this)
                return;

            OnQuit();
            s_instance = null;
        }
    }
}
