/*
 * Holds one double as a plain property, converting implicitly to and from double in either
 * direction.
 */
using System;

namespace ObvaTro.EncryptType {
	[Serializable]
	public struct EncDouble : IEncryptor<double> {
		public double Value { get; set; }

		public static implicit operator EncDouble(double value) { return new EncDouble { Value = value }; }
		public static implicit operator double(EncDouble value) { return value.Value; }
	}
}
