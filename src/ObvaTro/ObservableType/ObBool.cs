using System;
using ObvaTro.EncryptType;

namespace ObvaTro.ObservableType {
	/// <summary>
	/// The plain one. EncBool keeps its value plainly too, so it serves as the storage here.
	/// </summary>
	[Serializable]
	public class ObBool : ObservableType<bool, EncBool, ObBool> {
		public ObBool() { }
		public ObBool(bool initValue) : base(initValue) { }
	}
}
