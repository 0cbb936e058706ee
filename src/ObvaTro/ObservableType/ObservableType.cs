using System;
using ObvaTro.EncryptType;
using static ObvaTro.EventEx;

namespace ObvaTro.ObservableType {
	/// <summary>
	/// A value kept in a TEncrypt that calls its observers, with itself as the argument, each time it
	/// is set to something different. Like EventEx.Value&lt;T&gt;, but a class, so every holder shares
	/// one set of observers.
	/// </summary>
	[Serializable]
	public class ObservableType<TValue, TEncrypt, TSelf> : IObservableType<TValue>
		where TEncrypt : IEncryptor<TValue>
		where TSelf : ObservableType<TValue, TEncrypt, TSelf> {
		TEncrypt m_value;
		TEncrypt m_preValue;
		[NonSerialized]
		Type<TSelf> m_callback;

		public ObservableType() { }

		public ObservableType(TValue initValue) {
			m_value.Value = initValue;
			m_preValue.Value = initValue;
		}

		public TValue Value {
			get { return m_value.Value; }
			set {
				// Same null-safe change test as EventEx.Value<T>: an equal value changes nothing, not
				// even PreValue.
				TValue current = m_value.Value;
				if (current == null) {
					if (value == null)
						return;
				}
				else if (current.Equals(value))
					return;

				m_preValue.Value = current;
				m_value.Value = value;

				m_callback.Call((TSelf)this);
			}
		}

		/// <summary>
		/// The value before the last change.
		/// </summary>
		public TValue PreValue {
			get { return m_preValue.Value; }
		}

		/// <summary>
		/// Makes PreValue the current value, so a set that changes nothing leaves no difference.
		/// </summary>
		public void ResetPrevalue() {
			m_preValue.Value = m_value.Value;
		}

		public void AddObserver(On<TSelf> callback, bool isFireOnInitValue = false) {
			if (callback == null)
				return;

			// A duplicate is not added twice; with isFireOnInitValue it is still called once.
			m_callback.Add(callback);

			if (isFireOnInitValue)
				callback((TSelf)this);
		}

		public void DelObserver(On<TSelf> callback) {
			m_callback.Delete(callback);
		}

		public static implicit operator TValue(ObservableType<TValue, TEncrypt, TSelf> observable) {
			return observable.Value;
		}

		public override string ToString() {
			return Value.ToString();
		}
	}
}
