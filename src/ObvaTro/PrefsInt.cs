/*
 * An int stored with EncryptPrefs under the key given to the constructor. Each read refreshes the
 * cached value from storage, falling back to the cached value when the key is missing. Each write
 * of a new value saves it and raises m_onChanged with that value.
 */
using System;
using UnityEngine;

namespace ObvaTro
{
    [Serializable]
    public struct PrefsInt : System.IComparable, System.IComparable<PrefsInt>, System.IEquatable<PrefsInt>
    {
        [SerializeField]
        private string m_szKey;
        private int m_currentValue;
        private bool m_bInitialized;

        private EventEx.Type<int> m_onChanged;

        public PrefsInt(string newKey, int defaultValue = 0)
        {
            m_szKey = newKey;
            // Becomes the fallback for the first read, so Value returns it until something is
            // saved under the key.
            m_currentValue = defaultValue;
            m_bInitialized = false;
            m_onChanged = new EventEx.Type<int>();
        }

        public int Value
        {
            get
            {
                m_currentValue = EncryptPrefs.GetInt(m_szKey, m_currentValue);
                // Marks that the cache reflects storage, so the setter can compare without reading
                // again.
                m_bInitialized = true;

                return m_currentValue;
            }
            set
            {
                if (m_bInitialized)
                {
                    if (m_currentValue == value)
                        return;
                }
                else
                {
                    // For an instance not yet read, the comparison goes through the getter against
                    // storage, so setting the default value still writes when storage holds
                    // something else.
                    if (this.Value == value)
                        return;
                }

                m_currentValue = value;
                EncryptPrefs.SetInt(m_szKey, m_currentValue);

                // Subscribers run only after storage has been updated.
                m_onChanged.Call(m_currentValue);
            }
        }

        public void Subscribe(EventEx.On<int> onChanged, bool bCallbackNow = false)
        {
            m_onChanged.Add(onChanged);

            // Lets a new subscriber sync to the current value without waiting for a change.
            if (bCallbackNow && onChanged != null)
                onChanged(this.Value);
        }
        public void Unsubscribe(EventEx.On<int> onChanged)
        {
            m_onChanged.Delete(onChanged);
        }

        public static implicit operator int(PrefsInt x)
        {
            return x.Value;
        }

        public int CompareTo(PrefsInt other)
        {
            // Ordering reads both instances from storage at call time.
            return this.Value.CompareTo(other.Value);
        }

        public int CompareTo(object obj)
        {
            return (obj is PrefsInt) ? this.CompareTo((PrefsInt)obj) : 1;
        }

        public bool Equals(PrefsInt other)
        {
            return this.Value == other.Value;
        }

        public override bool Equals(object obj)
        {
            return (obj is PrefsInt) ? this.Equals((PrefsInt)obj) : false;
        }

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
