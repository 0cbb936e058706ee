/*
 * Generic interface pairing a settable Value with a read-only PreValue and a ResetPrevalue call.
 */
namespace ObvaTro.ObservableType {
	public interface IObservableType<T> {
		T Value { get; set; }
		T PreValue { get; }

		void ResetPrevalue();
	}
}
