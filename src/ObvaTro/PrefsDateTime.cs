/*
 * A DateTime persisted through EncryptPrefs as its tick count under a string key. Every get reads
 * storage again, using the last known value as the fallback. A set writes only when the value
 * differs and then notifies subscribers with the new value.
 */
using System;
using UnityEngine;

namespace ObvaTro
{
    [Serializable]
    public struct PrefsDateTime : System.IComparable, System.IComparable<PrefsDateTime>, System.IEquatable<PrefsDateTime>
    {
        [SerializeField]
        private string m_szKey;
        /// <summary>
        /// Holds the constructor default until the first get, then whatever storage last returned
        /// or the setter last wrote.
        /// </summary>
        private DateTime m_currentValue;
        private bool m_bInitialized;

        private EventEx.Type<DateTime> m_onChanged;

        public PrefsDateTime(string newKey, DateTime defaultValue)
        {
            m_szKey = newKey;
            m_currentValue = defaultValue;
            m_bInitialized = false;
            m_onChanged = new EventEx.Type<DateTime>();
        }

        public DateTime Value
        {
            get
            {
                // Only Ticks are stored, so DateTimeKind is not kept and values come back as
                // Unspecified.
                m_currentValue = new DateTime(EncryptPrefs.GetLong(m_szKey, m_currentValue.Ticks));
                m_bInitialized = true;

                return m_currentValue;
            }
            set
            {
                // After any get the cache matches storage as of that read, so this comparison
                // skips a second read.
                if (m_bInitialized)
                {
                    if (m_currentValue == value)
                        return;
                }
                else
                {
                    // Before any get, the getter loads the stored value for the comparison, so a
                    // default that merely equals the new value does not suppress the write.
                    if (this.Value == value)
                        return;
                }

                m_currentValue = value;
                EncryptPrefs.SetLong(m_szKey, m_currentValue.Ticks);

                m_onChanged.Call(m_currentValue);
            }
        }

        public void Subscribe(EventEx.On<DateTime> onChanged, bool bCallbackNow = false)
        {
            m_onChanged.Add(onChanged);

            // Hands a new subscriber the current stored time straight away.
            if (bCallbackNow && onChanged != null)
                onChanged(this.Value);
        }
        public void Unsubscribe(EventEx.On<DateTime> onChanged)
        {
            m_onChanged.Delete(onChanged);
        }

        public static implicit operator DateTime(PrefsDateTime x)
        {
            return x.Value;
        }

        /// <summary>
        /// Comparison and equality follow DateTime, which compares ticks only.
        /// </summary>
        public int CompareTo(PrefsDateTime other)
        {
            return this.Value.CompareTo(other.Value);
        }

        public int CompareTo(object obj)
        {
            return (obj is PrefsDateTime) ? this.CompareTo((PrefsDateTime)obj) : 1;
        }

        public bool Equals(PrefsDateTime other)
        {
            return this.Value == other.Value;
        }

        public override bool Equals(object obj)
        {
            return (obj is PrefsDateTime) ? this.Equals((PrefsDateTime)obj) : false;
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
