/*
 * Observable double kept in EncDouble; each change calls observers with this ObEncDouble.
 */
using System;
using ObvaTro.EncryptType;

namespace ObvaTro.ObservableType {
	[Serializable]
	public class ObEncDouble : ObservableType<double, EncDouble, ObEncDouble> {
		public ObEncDouble() { }
		public ObEncDouble(double initValue) : base(initValue) { }
	}
}
