// Stand-in for UnityEngine.WWW and WWWForm: a real HTTP request (POST with form fields, else GET), made when constructed;
// it reports done from the next frame on (as yield return www resumes then), so a script that polls isDone sees it arrive later too.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { _fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public byte[] data { get { return new FormUrlEncodedContent(_fields).ReadAsByteArrayAsync().Result; } }
		public Dictionary<string, string> headers { get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; } }
	}

	public class WWW : IDisposable
	{
		static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
		byte[] _bytes = new byte[0];

		public string url { get; private set; }
		public string error { get; private set; }
		readonly int _frame = Runtime.Frames;
		public bool isDone { get { return Runtime.Frames > _frame; } }
		/// <summary>
		/// Jumps from 0 to 1; Unity reports partial progress while downloading.
		/// </summary>
		public float progress { get { return isDone ? 1 : 0; } }
		public byte[] bytes { get { return _bytes; } }
		public string text { get { return Decode(_bytes); } }
		public Texture2D texture
		{
			get
			{
				var t = new Texture2D(2, 2);
				t.LoadImage(_bytes);
				return t;
			}
		}

		public WWW(string url) : this(url, (HttpContent)null) { }
		public WWW(string url, WWWForm form) : this(url, new FormUrlEncodedContent(form._fields)) { }
		public WWW(string url, byte[] postData) : this(url, postData == null ? null : new ByteArrayContent(postData)) { }
		/// <summary>
		/// The headers are dropped here; Unity sends them with the request.
		/// </summary>
		public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, postData) { }
		WWW(string url, HttpContent content)
		{
			this.url = url;
			try
			{
				var request = new HttpRequestMessage(content == null ? HttpMethod.Get : HttpMethod.Post, url) { Content = content };
				// Send blocks until the reply or the 15-second timeout, so the download finishes
				// inside the constructor, unlike Unity's background download.
				using (HttpResponseMessage response = _client.Send(request))
				{
					_bytes = response.Content.ReadAsByteArrayAsync().Result;
					if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				error = e is System.Threading.Tasks.TaskCanceledException || e.InnerException is TimeoutException ? "Request timeout" : "Cannot connect to destination host";
			}
		}

		internal static string Decode(byte[] bytes)
		{
			string s = Encoding.UTF8.GetString(bytes);
			return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
		}
		public void Dispose() { }
	}
}
