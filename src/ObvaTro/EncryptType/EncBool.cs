/*
 * Keeps one bool unmasked; implicit conversions both ways let plain bools be assigned and read.
 */
using System;

namespace ObvaTro.EncryptType {
	[Serializable]
	public struct EncBool : IEncryptor<bool> {
		public bool Value { get; set; }

		public static implicit operator EncBool(bool value) { return new EncBool { Value = value }; }
		public static implicit operator bool(EncBool value) { return value.Value; }
	}
}
