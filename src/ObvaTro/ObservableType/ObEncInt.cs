/*
 * Same storage as ObInt; observers receive this ObEncInt as their argument.
 */
using System;
using ObvaTro.EncryptType;

namespace ObvaTro.ObservableType {
	[Serializable]
	public class ObEncInt : ObservableType<int, EncInt, ObEncInt> {
		public ObEncInt() { }
		public ObEncInt(int initValue) : base(initValue) { }
	}
}
