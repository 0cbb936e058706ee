/*
 * Wraps a long kept in EncryptPrefs under a string key and adds change notifications. Value
 * reloads from storage on every get. The setter compares, persists the value through SetLong and
 * then calls subscribers with the new value.
 */
using System;
using UnityEngine;

namespace ObvaTro
{
    [Serializable]
    public struct PrefsLong : System.IComparable, System.IComparable<PrefsLong>, System.IEquatable<PrefsLong>
    {
        [SerializeField]
        private string m_szKey;
        private long m_currentValue;
        private bool m_bInitialized;

        private EventEx.Type<long> m_onChanged;

        public PrefsLong(string newKey, long defaultValue = 0)
        {
            m_szKey = newKey;
            // Used as the GetLong fallback until the key has a stored value.
            m_currentValue = defaultValue;
            m_bInitialized = false;
            m_onChanged = new EventEx.Type<long>();
        }

        public long Value
        {
            get
            {
                // Each call refreshes from storage, so the cache is never older than the last get.
                m_currentValue = EncryptPrefs.GetLong(m_szKey, m_currentValue);
                m_bInitialized = true;

                return m_currentValue;
            }
            set
            {
                // No write and no callback when the value is unchanged.
                if (m_bInitialized)
                {
                    if (m_currentValue == value)
                        return;
                }
                else
                {
                    // Goes through the getter so the first comparison is made against storage.
                    if (this.Value == value)
                        return;
                }

                m_currentValue = value;
                EncryptPrefs.SetLong(m_szKey, m_currentValue);

                m_onChanged.Call(m_currentValue);
            }
        }

        public void Subscribe(EventEx.On<long> onChanged, bool bCallbackNow = false)
        {
            m_onChanged.Add(onChanged);

            if (bCallbackNow && onChanged != null)
                onChanged(this.Value);
        }
        public void Unsubscribe(EventEx.On<long> onChanged)
        {
            m_onChanged.Delete(onChanged);
        }

        /// <summary>
        /// Lets the struct be used where a long is expected; each conversion reads storage.
        /// </summary>
        public static implicit operator long(PrefsLong x)
        {
            return x.Value;
        }

        public int CompareTo(PrefsLong other)
        {
            return this.Value.CompareTo(other.Value);
        }

        public int CompareTo(object obj)
        {
            // Any argument that is not a PrefsLong, including null, compares as less than this
            // instance.
            return (obj is PrefsLong) ? this.CompareTo((PrefsLong)obj) : 1;
        }

        public bool Equals(PrefsLong other)
        {
            return this.Value == other.Value;
        }

        public override bool Equals(object obj)
        {
            return (obj is PrefsLong) ? this.Equals((PrefsLong)obj) : false;
        }

        /// <summary>
        /// The hash follows the stored value, matching Equals, so it changes when the value
        /// changes.
        /// </summary>
        public override int GetHashCode()
        {
            return this.Value.GetHashCode();
        }

        public override string ToString()
        {
            return this.Value.ToString();
        }

        public string ToString(IFormatProvider provider)
        {
            return this.Value.ToString(provider);
        }
    }
}
