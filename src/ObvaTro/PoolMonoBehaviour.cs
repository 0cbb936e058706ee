/*
 * An object pool. GameObjectPool<T> registers under its pool name, keeps inactive instances on a
 * stack and handed-out ones in a list, and pre-fills the stack from Start. PoolMonoBehaviour<T> is
 * the pooled side: it stores the pool name given by InitInstance, looks its pool up by that name
 * to return itself, and resets through RestoreDefault each time it is pushed back.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ObvaTro
{
    public abstract class GameObjectPool<T> : RegisteredMonoBehaviour where T : PoolMonoBehaviour<T>
    {
        [SerializeField] bool m_bCreateAtRoot = false;

        [SerializeField] protected T m_prefabObject;
        [SerializeField] protected string m_szPoolName = "edit pool name";
        [SerializeField] int m_iPoolSize = 20;

        Stack<T> m_stackInactives = new Stack<T>();
        List<T> m_lstActives = new List<T>();

        public override string BehaviourKey { get { return m_szPoolName; } }
        public int activeCount { get { return m_lstActives.Count; } }
        public int inactiveCount { get { return m_stackInactives.Count; } }

        /// <summary>
        /// Returns null without a prefab; a new instance is tagged with this pool's key and left
        /// inactive by InitInstance.
        /// </summary>
        T CreateInstance()
        {
            if (m_prefabObject == null)
                return null;

            T instance = null;
            if (m_bCreateAtRoot)
            {
                instance = Instantiate<T>(m_prefabObject);
            }
            else
            {
                instance = Instantiate<T>(m_prefabObject, transform);
            }

            if (instance != null)
            {
                instance.InitInstance(BehaviourKey);
            }
            return instance;
        }

        public T PopInstance()
        {
            T instance = null;
            // A stacked instance is reused first, and a new one is made only when the stack is
            // empty, so the pool grows past m_iPoolSize on demand.
            if (m_stackInactives.Count > 0)
            {
                instance = m_stackInactives.Pop();
            }
            else
            {
                instance = CreateInstance();
            }

            if (instance != null)
            {
                instance.gameObject.SetActive(true);
                m_lstActives.Add(instance);
            }

            return instance;
        }

        public void PushInstance(T poolInstance)
        {
            if (poolInstance == null)
                return;

            // An instance not in the active list, such as one already pushed, is ignored, so a
            // double push does not stack it twice.
            if (m_lstActives.Contains(poolInstance))
            {
                m_lstActives.Remove(poolInstance);
                m_stackInactives.Push(poolInstance);
                poolInstance.RestoreInstance(m_prefabObject);
            }
        }
        /// <summary>
        /// Restores every active instance with the prefab and clears the list only after the loop,
        /// because a list cannot change while it is being enumerated.
        /// </summary>
        public void PushAllInstances()
        {
            foreach (var instance in m_lstActives)
            {
                m_stackInactives.Push(instance);
                instance.RestoreInstance(m_prefabObject);
            }
            m_lstActives.Clear();
        }

        public void RemoveInstance(T poolInstance)
        {
            if (poolInstance == null)
                return;

            if (m_lstActives.Remove(poolInstance) == true)
                return;

            // Search In Stack
            Stack<T> tempStack = new Stack<T>(m_stackInactives.Count);
            // Pops until the instance is found and drops it, then pushes the held items back so
            // the rest keep their order; if the instance is absent, the whole stack is popped and
            // rebuilt unchanged.
            while (m_stackInactives.Count > 0)
            {
                var instance = m_stackInactives.Pop();
                if (instance == poolInstance)
                    break;
                tempStack.Push(instance);
            }

            while (tempStack.Count > 0)
            {
                m_stackInactives.Push(tempStack.Pop());
            }
        }

        public virtual void Initialize(T prefabObject)
        {
            isRegistered = true;
            m_prefabObject = prefabObject;

            if (m_prefabObject != null)
            {
                // Counting from the current stack size tops the pool up, so a later call creates
                // only the shortfall; with a size of 20 and 5 already stacked, 15 are made.
                for (int i = m_stackInactives.Count; i < m_iPoolSize; i++)
                {
                    var instance = CreateInstance();
                    m_stackInactives.Push(instance);
                    instance.RestoreInstance(null);
                }
            }
        }

        void Start()
        {
            Initialize(m_prefabObject);
        }
    }

    public class PoolMonoBehaviour<T> : CachedMonoBehaviour where T : PoolMonoBehaviour<T>
    {
        string m_szPoolName;
        /// <summary>
        /// Set by InitInstance and RestoreInstance and cleared only on application quit, so it
        /// marks an instance that belongs to a pool rather than one that is currently stacked.
        /// </summary>
        bool m_bInPool;

        public string poolName { get { return m_szPoolName; } }
        public bool isInPool { get { return m_bInPool; } }

        public void BackToPool()
        {
            // Finds the pool by the name given at creation; once DelInstance has emptied the name,
            // GetCachedBehaviour returns null and nothing happens.
            var pool = RegisteredMonoBehaviour.GetCachedBehaviour<GameObjectPool<T>>(m_szPoolName);
            if (pool == null)
                return;

            pool.PushInstance(this as T);
        }

        protected virtual void RestoreDefault(T prefab)
        {
        }

        public void InitInstance(string szPoolName)
        {
            gameObject.SetActive(false);
            m_szPoolName = szPoolName;
            m_bInPool = true;
        }

        public void RestoreInstance(T prefab)
        {
            gameObject.SetActive(false);
            m_bInPool = true;
            RestoreDefault(prefab);
        }

        public void DelInstance()
        {
            m_szPoolName = string.Empty;
        }

        void OnApplicationQuit()
        {
            // Cleared at quit so objects torn down with the application skip the warning and
            // RemoveInstance.
            m_bInPool = false;
        }

        protected virtual void OnDestroy()
        {
            if (!m_bInPool)
                return;

            var pool = RegisteredMonoBehaviour.GetCachedBehaviour<GameObjectPool<T>>(m_szPoolName);
            if (pool == null)
                return;

            DebugEmpty.LogWarningFormat("Do not Destroy ManagedObject - '{0}'. use ObjectPoolManager.PushInstance().", name);
            pool.RemoveInstance(this as T);
        }
    }

}
