// Stand-in for UnityEngine.WWW and WWWForm: real HTTP (System.Net.Http) to the URL; isDone, text, bytes and error are set when the response arrives (poll isDone each frame or yield it in a coroutine).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	// A form of text fields, sent URL-encoded.
	public sealed partial class WWWForm
	{
		readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value)
		{
			m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
		}

		public Dictionary<string, string> headers
		{
			get
			{
				Dictionary<string, string> h = new Dictionary<string, string>();
				h["Content-Type"] = "application/x-www-form-urlencoded";
				return h;
			}
		}

		public byte[] data
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				foreach (KeyValuePair<string, string> pair in m_Fields)
				{
					if (sb.Length > 0)
						sb.Append('&');
					sb.Append(WWW.EscapeURL(pair.Key)).Append('=').Append(WWW.EscapeURL(pair.Value));
				}
				return Encoding.UTF8.GetBytes(sb.ToString());
			}
		}
	}

	public sealed partial class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient s_Client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = true }) { Timeout = Timeout.InfiniteTimeSpan };

		readonly string m_Url;
		readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
		readonly Task<Result> m_Task;
		Result m_Result;
		bool m_Disposed;

		sealed class Result
		{
			public byte[] Bytes = new byte[0];
			public string Error;
			public Dictionary<string, string> Headers = new Dictionary<string, string>();
		}

		public WWW(string url)
			: this(url, null, null)
		{
		}

		public WWW(string url, WWWForm form)
			: this(url, form.data, form.headers)
		{
		}

		public WWW(string url, byte[] postData)
			: this(url, postData, null)
		{
		}

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			m_Url = url;
			m_Task = Fetch(url, postData, headers, m_Cancel.Token);
		}

		static async Task<Result> Fetch(string url, byte[] postData, Dictionary<string, string> headers, CancellationToken token)
		{
			Result r = new Result();
			try
			{
				Uri uri = new Uri(url);
				if (uri.IsFile)
				{
					r.Bytes = await File.ReadAllBytesAsync(uri.LocalPath, token).ConfigureAwait(false);
					return r;
				}
				using (HttpRequestMessage req = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, uri))
				{
					string contentType = null;
					if (headers != null)
					{
						foreach (KeyValuePair<string, string> h in headers)
						{
							if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
								contentType = h.Value;
							else
								req.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
					}
					if (postData != null)
					{
						req.Content = new ByteArrayContent(postData);
						req.Content.Headers.TryAddWithoutValidation("Content-Type", contentType ?? "application/x-www-form-urlencoded");
					}
					using (HttpResponseMessage resp = await s_Client.SendAsync(req, token).ConfigureAwait(false))
					{
						r.Bytes = await resp.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false);
						r.Headers["STATUS"] = "HTTP/" + resp.Version + " " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
						foreach (KeyValuePair<string, IEnumerable<string>> h in resp.Headers)
							r.Headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
						foreach (KeyValuePair<string, IEnumerable<string>> h in resp.Content.Headers)
							r.Headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
						if (!resp.IsSuccessStatusCode)
							r.Error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
					}
				}
			}
			catch (OperationCanceledException)
			{
				r.Error = "Aborted";
			}
			catch (HttpRequestException e)
			{
				r.Error = "Cannot connect to destination host (" + e.Message + ")";
			}
			catch (Exception e)
			{
				r.Error = e.Message;
			}
			return r;
		}

		Result Done
		{
			get
			{
				if (m_Result == null && m_Task.IsCompleted)
					m_Result = m_Task.Result;
				return m_Result;
			}
		}

		public bool isDone
		{
			get { return Done != null; }
		}

		public override bool keepWaiting
		{
			get { return !isDone; }
		}

		/// <summary>
		/// Unity's WWW reports fractional download progress between 0 and 1. This stub reports only
		/// 0 until the whole response has arrived, and 1 after that.
		/// </summary>
		public float progress
		{
			get { return isDone ? 1f : 0f; }
		}

		public int bytesDownloaded
		{
			get { return isDone ? Done.Bytes.Length : 0; }
		}

		[Obsolete("Please use WWW.text.Length or WWW.bytes.Length instead.")]
		public int size
		{
			get { return bytesDownloaded; }
		}

		public string error
		{
			get { return isDone ? Done.Error : null; }
		}

		public byte[] bytes
		{
			get { return isDone ? Done.Bytes : new byte[0]; }
		}

		public string text
		{
			get
			{
				if (!isDone)
					return "";
				using (StreamReader reader = new StreamReader(new MemoryStream(Done.Bytes), Encoding.UTF8, true))
					return reader.ReadToEnd();
			}
		}

		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D(2, 2);
				t.LoadImage(bytes);
				return t;
			}
		}

		public void Dispose()
		{
			if (m_Disposed)
				return;
			m_Disposed = true;
			if (!m_Task.IsCompleted)
				m_Cancel.Cancel();
		}

		public static string EscapeURL(string s)
		{
			return EscapeURL(s, Encoding.UTF8);
		}

		/// <summary>
		/// This stub ignores the Encoding argument and always percent-encodes the string as UTF-8
		/// through WebUtility.UrlEncode. Unity's overload encodes with the encoding it is given.
		/// </summary>
		public static string EscapeURL(string s, Encoding e)
		{
			if (s == null)
				return null;
			return WebUtility.UrlEncode(s);
		}

		public static string UnEscapeURL(string s)
		{
			return UnEscapeURL(s, Encoding.UTF8);
		}

		/// <summary>
		/// As with EscapeURL, the Encoding argument is ignored here and the string is always
		/// decoded as UTF-8, unlike Unity, which decodes with the encoding it is given.
		/// </summary>
		public static string UnEscapeURL(string s, Encoding e)
		{
			if (s == null)
				return null;
			return WebUtility.UrlDecode(s);
		}
	}
}
