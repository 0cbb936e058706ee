using System;
using ObvaTro.EncryptType;

namespace ObvaTro.ObservableType {
	/// <summary>
	/// The plain one. EncInt keeps its value plainly too, so it serves as the storage here.
	/// </summary>
	[Serializable]
	public class ObInt : ObservableType<int, EncInt, ObInt> {
		public ObInt() { }
		public ObInt(int initValue) : base(initValue) { }
	}
}
