using System.Collections.Generic;

namespace ObvaTro
{
    /// <summary>
    /// Holds at most capacity entries: a Set past it drops the entry used least recently. A hit in
    /// TryGetValue and a Set count as a use. A capacity of 0 or less keeps nothing.
    /// </summary>
    public class LeastRecentlyUsedCache<TKey, TValue>
    {
        private readonly int m_iCapacity;
        private readonly Dictionary<TKey, LinkedListNode<KeyValuePair<TKey, TValue>>> m_dicNodes = new Dictionary<TKey, LinkedListNode<KeyValuePair<TKey, TValue>>>();
        // Most recently used first.
        private readonly LinkedList<KeyValuePair<TKey, TValue>> m_lstUsed = new LinkedList<KeyValuePair<TKey, TValue>>();

        public LeastRecentlyUsedCache(int capacity)
        {
            m_iCapacity = capacity;
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            LinkedListNode<KeyValuePair<TKey, TValue>> node;
            if (m_dicNodes.TryGetValue(key, out node) == false)
            {
                value = default(TValue);
                return false;
            }

            m_lstUsed.Remove(node);
            m_lstUsed.AddFirst(node);
            value = node.Value.Value;
            return true;
        }

        public void Set(TKey key, TValue value)
        {
            Remove(key);
            m_dicNodes[key] = m_lstUsed.AddFirst(new KeyValuePair<TKey, TValue>(key, value));

            while (m_dicNodes.Count > m_iCapacity)
            {
                m_dicNodes.Remove(m_lstUsed.Last.Value.Key);
                m_lstUsed.RemoveLast();
            }
        }

        public bool Remove(TKey key)
        {
            LinkedListNode<KeyValuePair<TKey, TValue>> node;
            if (m_dicNodes.TryGetValue(key, out node) == false)
                return false;

            m_dicNodes.Remove(key);
            m_lstUsed.Remove(node);
            return true;
        }
    }
}
