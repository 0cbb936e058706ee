/*
 * Keeps one long unmasked, with implicit conversions to and from long for direct use.
 */
using System;

namespace ObvaTro.EncryptType {
	[Serializable]
	public struct EncLong : IEncryptor<long> {
		public long Value { get; set; }

		public static implicit operator EncLong(long value) { return new EncLong { Value = value }; }
		public static implicit operator long(EncLong value) { return value.Value; }
	}
}
