/*
 * Holds one float as a plain property; implicit casts both ways make it usable as a float.
 */
using System;

namespace ObvaTro.EncryptType {
	[Serializable]
	public struct EncFloat : IEncryptor<float> {
		public float Value { get; set; }

		public static implicit operator EncFloat(float value) { return new EncFloat { Value = value }; }
		public static implicit operator float(EncFloat value) { return value.Value; }
	}
}
