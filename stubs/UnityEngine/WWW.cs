// Stand-in for the Unity engine's WWW and WWWForm (UnityEngine): a real HTTP GET, or POST of the form as application/x-www-form-urlencoded, run on a background task; isDone turns true when it ends.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		/// <summary>
		/// Only the string overload exists here, while Unity's WWWForm also takes an int value and
		/// binary data.
		/// </summary>
		public void AddField(string fieldName, string value)
		{
			fields.Add(new KeyValuePair<string, string>(fieldName, value));
		}

		public byte[] data
		{
			get
			{
				var parts = new List<string>();
				foreach (var f in fields)
					parts.Add(Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value ?? ""));
				return Encoding.UTF8.GetBytes(string.Join("&", parts));
			}
		}
	}

	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient();
		volatile bool done;
		string failure;
		byte[] body;

		public string url { get; }

		public WWW(string url) : this(url, null)
		{
		}

		public WWW(string url, WWWForm form)
		{
			this.url = url;
			byte[] post = form?.data;
			Task.Run(() => Fetch(post));
		}

		async Task Fetch(byte[] post)
		{
			try
			{
				HttpResponseMessage response;
				if (post == null)
					response = await client.GetAsync(url);
				else
				{
					var content = new ByteArrayContent(post);
					content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
					response = await client.PostAsync(url, content);
				}
				body = await response.Content.ReadAsByteArrayAsync();
				if (!response.IsSuccessStatusCode)
					failure = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e)
			{
				failure = e.Message;
			}
			done = true;
		}

		public bool isDone
		{
			get { return done; }
		}

		public string error
		{
			get { return done ? failure : null; }
		}

		public byte[] bytes
		{
			get { return done && body != null ? body : new byte[0]; }
		}

		public string text
		{
			get { return Encoding.UTF8.GetString(bytes); }
		}

		/// <summary>
		/// Does nothing here, so a started request still runs to its end, while Unity's WWW
		/// releases its request when disposed.
		/// </summary>
		public void Dispose()
		{
		}
	}
}
