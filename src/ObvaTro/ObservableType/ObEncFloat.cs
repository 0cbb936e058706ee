/*
 * Observable float kept in EncFloat; setting an equal value calls no observer.
 */
using System;
using ObvaTro.EncryptType;

namespace ObvaTro.ObservableType {
	[Serializable]
	public class ObEncFloat : ObservableType<float, EncFloat, ObEncFloat> {
		public ObEncFloat() { }
		public ObEncFloat(float initValue) : base(initValue) { }
	}
}
