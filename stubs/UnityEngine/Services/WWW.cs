// Stand-in for UnityEngine.WWW (Unity is not available here): really reads what its URL names, a file (file:// or
// a plain path), at once. Any other address is refused with an error, so nothing is ever called over the network.
// Usable as a coroutine yield.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction
	{
		readonly string url;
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
				else
				{
					Fail("refused: only files are read here");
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

		public bool isDone { get { return done; } }
		public string error { get { return failure; } }
		public string text
		{
			get
			{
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
		public void Dispose() { data = null; }
	}
}
