/*
 * A float saved through EncryptPrefs under a string key and wrapped so callers can read it like a
 * plain float and subscribe to changes. Reads always go to storage. Writes are skipped when the
 * value is unchanged; otherwise the new value is stored and announced.
 */
using System;
using UnityEngine;

namespace ObvaTro
{
    [Serializable]
    public struct PrefsFloat : System.IComparable, System.IComparable<PrefsFloat>, System.IEquatable<PrefsFloat>
    {
        [SerializeField]
        private string m_szKey;
        private float m_currentValue;
        private bool m_bInitialized;

        private EventEx.Type<float> m_onChanged;

        public PrefsFloat(string newKey, float defaultValue = 0.0f)
        {
            m_szKey = newKey;
            m_currentValue = defaultValue;
            m_bInitialized = false;
            m_onChanged = new EventEx.Type<float>();
        }

        public float Value
        {
            get
            {
                // Reads storage on every get, with the cached value as fallback, so a change saved
                // by another instance with the same key is visible here.
                m_currentValue = EncryptPrefs.GetFloat(m_szKey, m_currentValue);
                m_bInitialized = true;

                return m_currentValue;
            }
            set
            {
                if (m_bInitialized)
                {
                    // Floats are compared exactly, so any difference, however small, counts as a
                    // change and is written.
                    if (m_currentValue == value)
                        return;
                }
                else
                {
                    // Before the first read, the getter supplies the stored value so the
                    // comparison reflects storage.
                    if (this.Value == value)
                        return;
                }

                m_currentValue = value;
                EncryptPrefs.SetFloat(m_szKey, m_currentValue);

                m_onChanged.Call(m_currentValue);
            }
        }

        public void Subscribe(EventEx.On<float> onChanged, bool bCallbackNow = false)
        {
            m_onChanged.Add(onChanged);

            // Lets a subscriber start from the current value without waiting for a change.
            if (bCallbackNow && onChanged != null)
                onChanged(this.Value);
        }
        public void Unsubscribe(EventEx.On<float> onChanged)
        {
            m_onChanged.Delete(onChanged);
        }

        public static implicit operator float(PrefsFloat x)
        {
            return x.Value;
        }

        public int CompareTo(PrefsFloat other)
        {
            return this.Value.CompareTo(other.Value);
        }

        public int CompareTo(object obj)
        {
            // Returns 1 for anything that is not a PrefsFloat, including null.
            return (obj is PrefsFloat) ? this.CompareTo((PrefsFloat)obj) : 1;
        }

        public bool Equals(PrefsFloat other)
        {
            // Equal when the stored values are equal; keys are not compared.
            return this.Value == other.Value;
        }

        public override bool Equals(object obj)
        {
            return (obj is PrefsFloat) ? this.Equals((PrefsFloat)obj) : false;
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
