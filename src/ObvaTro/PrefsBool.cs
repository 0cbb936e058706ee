/*
 * A bool saved through EncryptPrefs under a string key as 1 or 0. It is read on first access and
 * cached afterwards. Setting a different value writes it back and notifies subscribers; setting
 * the same value does neither.
 */
using System;
using UnityEngine;

namespace ObvaTro
{
    [Serializable]
    public struct PrefsBool : System.IComparable, System.IComparable<PrefsBool>, System.IEquatable<PrefsBool>
    {
        [SerializeField]
        private string m_szKey;
        /// <summary>
        /// Until the first read this holds the constructor default, which is also the fallback when
        /// the key is absent.
        /// </summary>
        private bool m_currentValue;
        private bool m_bInitialized;

        private EventEx.Type<bool> m_onChanged;

        public PrefsBool(string newKey, bool defaultValue = false)
        {
            m_szKey = newKey;
            m_currentValue = defaultValue;
            m_bInitialized = false;
            m_onChanged = new EventEx.Type<bool>();
        }

        /// <summary>
        /// Any positive stored int reads as true; zero and negative values read as false.
        /// </summary>
        static bool IntToBool(int iValue)
        {
            return iValue > 0 ? true : false;
        }

        static int BoolToInt(bool bValue)
        {
            return bValue ? 1 : 0;
        }

        public bool Value
        {
            get
            {
                // Storage is read only once per instance; later gets return the cache even if the
                // key is changed elsewhere.
                if (m_bInitialized == false)
                {
                    m_currentValue = IntToBool(EncryptPrefs.GetInt(m_szKey, BoolToInt(m_currentValue)));
                    m_bInitialized = true;
                }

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
                    // Before the first read, the comparison goes through the getter, so the stored
                    // value, not the default, decides whether anything changed.
                    if (this.Value == value)
                        return;
                }

                m_currentValue = value;
                EncryptPrefs.SetInt(m_szKey, BoolToInt(m_currentValue));

                m_onChanged.Call(m_currentValue);
            }
        }

        public void Subscribe(EventEx.On<bool> onChanged, bool bCallbackNow = false)
        {
            m_onChanged.Add(onChanged);

            // The immediate callback receives the current value.
            if (bCallbackNow && onChanged != null)
                onChanged(this.Value);
        }
        public void Unsubscribe(EventEx.On<bool> onChanged)
        {
            m_onChanged.Delete(onChanged);
        }

        /// <summary>
        /// x is a copy, so a first read here does not mark the caller's instance as initialized.
        /// </summary>
        public static implicit operator bool(PrefsBool x)
        {
            return x.Value;
        }
        public int CompareTo(PrefsBool other)
        {
            return this.Value.CompareTo(other.Value);
        }

        public int CompareTo(object obj)
        {
            // Any argument that is not a PrefsBool, including null, makes this instance compare as
            // greater.
            return (obj is PrefsBool) ? this.CompareTo((PrefsBool)obj) : 1;
        }

        /// <summary>
        /// Equality, ordering and hashing use the stored value, not the key, so two keys holding
        /// the same bool are equal.
        /// </summary>
        public bool Equals(PrefsBool other)
        {
            return this.Value == other.Value;
        }

        public override bool Equals(object obj)
        {
            return (obj is PrefsBool) ? this.Equals((PrefsBool)obj) : false;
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
