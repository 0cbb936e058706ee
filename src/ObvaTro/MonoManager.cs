/*
 * A singleton base that keeps live managers in a static list, adding them in OnAwake and removing
 * them in OnQuit, so LogOut can call OnLogOut on each one.
 */
using System.Collections.Generic;

namespace ObvaTro
{
    public abstract class MonoManager<T> : MonoSingleton<T>, ISingletonManager where T : MonoManager<T>
    {
        protected MonoManager() { }

        /// <summary>
        /// Because this is a static field of a generic type, each closed MonoManager&lt;T&gt; has
        /// its own list.
        /// </summary>
        static List<ISingletonManager> s_managers = new List<ISingletonManager>();

        static public void LogOut()
        {
            foreach (var manager in s_managers)
            {
                manager.OnLogOut();
            }
        }

        protected override void OnAwake()
        {
            s_managers.Add(this);
        }

        protected override void OnQuit()
        {
            s_managers.Remove(this);
        }
        public abstract void OnLogOut();
    }
}
