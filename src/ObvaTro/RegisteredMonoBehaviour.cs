/*
 * The base for behaviours that can be looked up by a string key. When isRegistered is set, Awake
 * adds the object to a static dictionary under BehaviourKey and OnDestroy takes it out again.
 * GetCachedBehaviour fetches an entry by key and type.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ObvaTro
{
    public abstract class RegisteredMonoBehaviour : CachedMonoBehaviour
    {
        [SerializeField] protected bool isRegistered = default;

        public abstract string BehaviourKey { get; }
        static Dictionary<string, RegisteredMonoBehaviour> s_dicCachedBehaviours = new Dictionary<string, RegisteredMonoBehaviour>();

        static public T GetCachedBehaviour<T>(string szKey) where T : RegisteredMonoBehaviour
        {
            // A null or empty key returns null, and so does a stored object of another type,
            // because of the as cast.
            if (string.IsNullOrEmpty(szKey))
                return null;

            RegisteredMonoBehaviour cachedBehaviour = null;

            if (s_dicCachedBehaviours.TryGetValue(szKey, out cachedBehaviour))
                return cachedBehaviour as T;

            return null;

        }

        static public void ClearAllCachedBehaviour()
        {
            s_dicCachedBehaviours.Clear();
        }

        protected virtual void Awake()
        {
            try
            {
                // A duplicate key makes Dictionary.Add throw; the error is logged and the first
                // object keeps the key.
                if (isRegistered)
                    s_dicCachedBehaviours.Add(BehaviourKey, this);
            }
            catch (System.Exception ex)
            {
                DebugEmpty.LogErrorFormat("RegisteredMonoBehaviour.Awake() - Failed!! BehaviourKey = '{0}' is not registered.\nException : {1}", BehaviourKey, ex);
            }
        }

        /// <summary>
        /// Removes the entry for this key when it holds this behaviour.
        /// </summary>
        protected virtual void OnDestroy()
        {
            RegisteredMonoBehaviour cachedBehaviour = null;
            // The reference check stops a duplicate that failed to register from removing the
            // first object's entry when it is destroyed.
            if (isRegistered && s_dicCachedBehaviours.TryGetValue(BehaviourKey, out cachedBehaviour) && ReferenceEquals(cachedBehaviour, this))
                s_dicCachedBehaviours.Remove(BehaviourKey);
        }
    }
}
