/*
 * Observable long in EncLong; observers get this ObEncLong after each change.
 */
using System;
using ObvaTro.EncryptType;

namespace ObvaTro.ObservableType {
	[Serializable]
	public class ObEncLong : ObservableType<long, EncLong, ObEncLong> {
		public ObEncLong() { }
		public ObEncLong(long initValue) : base(initValue) { }
	}
}
