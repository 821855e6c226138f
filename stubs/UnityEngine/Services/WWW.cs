// Stand-in for UnityEngine.WWW (Unity is not available here): really reads what its URL names, a file (file:// or
// a plain path) at once or an http address on this machine (localhost / 127.0.0.1) in the background. Any other
// address is refused with an error, so nothing outside this machine is ever called. Usable as a coroutine yield.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction
	{
		static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		readonly string url;
		Task<(byte[] body, string error)> fetch;
		byte[] data;
		string failure;
		bool done;
		Texture2D image;

		public WWW(string url)
		{
			this.url = url;
			if (string.IsNullOrEmpty(url)) { Fail("empty url"); return; }
			if (Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
			{
				if (uri.IsFile) ReadFile(uri.LocalPath);
				else if ((uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps) && uri.IsLoopback) fetch = Fetch(uri);
				else
				{
					Fail("refused: only files and this machine's http addresses are read here");
					EngineLoop.Print("www: refused " + url);
				}
			}
			else ReadFile(Path.GetFullPath(url));
		}

		void ReadFile(string path)
		{
			try
			{
				data = File.ReadAllBytes(path);
				done = true;
			}
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) { Fail("Couldn't open file " + path); }
		}

		void Fail(string message)
		{
			failure = message;
			done = true;
		}

		static async Task<(byte[], string)> Fetch(Uri uri)
		{
			try
			{
				using (HttpResponseMessage response = await http.GetAsync(uri).ConfigureAwait(false))
				{
					byte[] body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					return (body, response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase);
				}
			}
			catch (Exception e) { return (null, e.Message); }
		}

		// Takes over the background answer once it has arrived (on the caller's thread).
		void Settle()
		{
			if (done || fetch == null || !fetch.IsCompleted) return;
			(data, failure) = fetch.Result;
			done = true;
		}

		public bool isDone { get { Settle(); return done; } }
		public string error { get { Settle(); return failure; } }
		public string text
		{
			get
			{
				Settle();
				if (data == null) return "";
				using (var reader = new StreamReader(new MemoryStream(data), Encoding.UTF8, true)) return reader.ReadToEnd();
			}
		}
		// A blank placeholder image named after the URL; nothing is drawn here.
		public Texture2D texture
		{
			get
			{
				if (image == null) { image = new Texture2D(2, 2); image.name = url; }
				return image;
			}
		}

		public override bool keepWaiting { get { return !isDone; } }
	}
}
