/*
 * Same storage as ObBool; observers receive this ObEncBool as their argument.
 */
using System;
using ObvaTro.EncryptType;

namespace ObvaTro.ObservableType {
	[Serializable]
	public class ObEncBool : ObservableType<bool, EncBool, ObEncBool> {
		public ObEncBool() { }
		public ObEncBool(bool initValue) : base(initValue) { }
	}
}
