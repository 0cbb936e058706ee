namespace ObvaTro.EncryptType {
	/// <summary>
	/// Storage of one value of an ObservableType. The Enc* types keep the value plainly: there is no
	/// masking here.
	/// </summary>
	public interface IEncryptor<T> {
		T Value { get; set; }
	}
}
