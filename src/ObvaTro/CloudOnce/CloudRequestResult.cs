/*
 * Pairs a result value with an error string. HasError is true only for a non-null, non-empty
 * error, so the one-argument constructor always yields a result without an error.
 */
namespace ObvaTro.CloudOnce
{
	public class CloudRequestResult<T> where T : new()
	{
		public CloudRequestResult(T result)
		{
			this.Error = string.Empty;
			this.Result = result;
		}

		public CloudRequestResult(T result, string error)
		{
			this.Error = error;
			this.Result = result;
		}

		public string Error { get; private set; }

		public T Result { get; private set; }

		public bool HasError { get { return string.IsNullOrEmpty(this.Error) == false; } }
	}
}
