/*
 * Keeps one int unmasked, with implicit conversions to and from int for direct use.
 */
using System;

namespace ObvaTro.EncryptType {
	[Serializable]
	public struct EncInt : IEncryptor<int> {
		public int Value { get; set; }

		public static implicit operator EncInt(int value) { return new EncInt { Value = value }; }
		public static implicit operator int(EncInt value) { return value.Value; }
	}
}
