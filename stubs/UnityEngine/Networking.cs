// Stand-in for UnityEngine.Networking.UnityWebRequest, WWW and WWWForm (the Unity engine is not available here): they hand
// on to System.Net.Http.HttpClient. The request runs when it is sent, with a short timeout, so an unreachable host
// fails at once with an error instead of holding the frame loop; the returned operation is done by then.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;

namespace UnityEngine.Networking
{
	public class DownloadHandler : IDisposable
	{
		internal byte[] m_data;
		public bool isDone { get; internal set; }
		public byte[] data { get { return m_data; } }
		public string text { get { return m_data == null ? null : Encoding.UTF8.GetString(m_data); } }
		public void Dispose() { }
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		public UnityWebRequest webRequest { get; internal set; }
	}

	public class UnityWebRequest : IDisposable
	{
		public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

		internal const int DefaultTimeout = 3;
		static readonly HttpClient s_client = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
		readonly Dictionary<string, string> m_headers = new Dictionary<string, string>();
		byte[] m_body;
		string m_contentType;

		public UnityWebRequest(string url, string method) { this.url = url; this.method = method; downloadHandler = new DownloadHandler(); }
		public string url { get; set; }
		public string method { get; set; }
		public int timeout { get; set; }
		public DownloadHandler downloadHandler { get; set; }
		public long responseCode { get; private set; }
		public string error { get; private set; }
		public Result result { get; private set; }
		public bool isDone { get { return result != Result.InProgress; } }
		public bool isNetworkError { get { return result == Result.ConnectionError; } }
		public bool isHttpError { get { return result == Result.ProtocolError; } }

		public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, "GET"); }
		public static UnityWebRequest Get(Uri uri) { return Get(uri.AbsoluteUri); }
		public static UnityWebRequest Post(string uri, string postData)
		{
			return new UnityWebRequest(uri, "POST") { m_body = Encoding.UTF8.GetBytes(postData ?? ""), m_contentType = "application/x-www-form-urlencoded" };
		}
		public static UnityWebRequest Post(string uri, WWWForm formData)
		{
			return new UnityWebRequest(uri, "POST") { m_body = formData.data, m_contentType = "application/x-www-form-urlencoded" };
		}
		public void SetRequestHeader(string name, string value) { m_headers[name] = value; }

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			var op = new UnityWebRequestAsyncOperation { webRequest = this };
			int code; string err;
			downloadHandler.m_data = Send(url, method, m_body, m_contentType, m_headers, timeout, out code, out err);
			downloadHandler.isDone = true;
			responseCode = code;
			error = err;
			result = err == null ? Result.Success : code > 0 ? Result.ProtocolError : Result.ConnectionError;
			op.Complete();
			return op;
		}

		internal static byte[] Send(string url, string method, byte[] body, string contentType, Dictionary<string, string> headers, int timeout, out int code, out string error)
		{
			code = 0; error = null;
			try
			{
				var msg = new HttpRequestMessage(new HttpMethod(method), url);
				if (body != null)
				{
					msg.Content = new ByteArrayContent(body);
					if (contentType != null) msg.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
				}
				if (headers != null) foreach (var h in headers) msg.Headers.TryAddWithoutValidation(h.Key, h.Value);
				// A timeout of zero or below gives DefaultTimeout seconds, and larger values are
				// capped at it, so no request waits more than 3 seconds; in Unity a timeout of 0
				// means no timeout, and a positive value is used as set.
				int seconds = timeout > 0 ? Math.Min(timeout, DefaultTimeout) : DefaultTimeout;
				using (var cts = new CancellationTokenSource(TimeSpan.FromSeconds(seconds)))
				using (HttpResponseMessage resp = s_client.SendAsync(msg, cts.Token).GetAwaiter().GetResult())
				{
					code = (int)resp.StatusCode;
					byte[] data = resp.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
					if (!resp.IsSuccessStatusCode) error = "HTTP/1.1 " + code + " " + resp.ReasonPhrase;
					return data;
				}
			}
			catch (OperationCanceledException) { error = "Request timeout"; }
			catch (Exception e) { error = e.GetBaseException().Message; }
			return null;
		}

		/// <summary>
		/// Does nothing here, unlike Unity, where Abort stops a request in progress; by the time a
		/// caller holds this object the request has already finished.
		/// </summary>
		public void Abort() { }
		public void Dispose() { }
	}
}

namespace UnityEngine
{
	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { m_fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public Dictionary<string, string> headers { get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; } }
		public byte[] data
		{
			get
			{
				var sb = new StringBuilder();
				foreach (var f in m_fields)
					sb.Append(sb.Length > 0 ? "&" : "").Append(Uri.EscapeDataString(f.Key)).Append('=').Append(Uri.EscapeDataString(f.Value));
				return Encoding.UTF8.GetBytes(sb.ToString());
			}
		}
	}

	/// <summary>Done when constructed: the request (or the file:// read) runs at once.</summary>
	public class WWW : CustomYieldInstruction, IDisposable
	{
		readonly byte[] m_bytes;
		Texture2D m_texture;

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			if (url.StartsWith("file://"))
			{
				string path = url.Substring(7);
				if (File.Exists(path)) m_bytes = File.ReadAllBytes(path); else error = "Cannot read file " + path;
				return;
			}
			int code; string err;
			m_bytes = Networking.UnityWebRequest.Send(url, postData == null ? "GET" : "POST", postData, "application/x-www-form-urlencoded", headers, 0, out code, out err);
			error = err;
		}

		public string url { get; private set; }
		public string error { get; private set; }
		public bool isDone { get { return true; } }
		public float progress { get { return 1f; } }
		public byte[] bytes { get { return m_bytes ?? new byte[0]; } }
		public string text { get { return m_bytes == null ? "" : Encoding.UTF8.GetString(m_bytes); } }
		/// <summary>
		/// Gives a blank Texture2D made once, not an image decoded from the bytes as Unity's WWW
		/// does; null when there was an error or no data.
		/// </summary>
		public Texture2D texture { get { return error != null || m_bytes == null ? null : m_texture ?? (m_texture = new Texture2D()); } }
		public override bool keepWaiting { get { return false; } }
		public void Dispose() { }
	}
}
