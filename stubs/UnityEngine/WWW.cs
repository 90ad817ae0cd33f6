// Stand-in for UnityEngine (Unity 4.x engine): WWW (file:// from disk, http(s) through HttpClient) and WWWForm.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>
	/// file: URLs are read from disk in the constructor and are done at once. Other URLs are
	/// fetched on a background task that Settle waits on at each frame start, so isDone, text and
	/// error change only between frames.
	/// </summary>
	public class WWW : IDisposable
	{
		static readonly HttpClient http = new HttpClient();
		static readonly List<Task> busy = new List<Task>();
		volatile bool done;
		byte[] data;
		string err;
		AssetBundle bundle;

		public WWW(string url) : this(url, null) { }

		public WWW(string url, WWWForm form)
		{
			this.url = url;
			if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
			{
				try { data = File.ReadAllBytes(LocalFile(new Uri(url))); }
				catch (Exception e) { err = e.Message; }
				done = true;
			}
			else busy.Add(Task.Run(() => Fetch(form)));
		}

		// A file server in a folder: "action?platform=..&key=value" reads the file "action", or "action/value" when "action" is a folder.
		static string LocalFile(Uri uri)
		{
			string path = uri.LocalPath;
			if (!Directory.Exists(path)) return path;
			foreach (string pair in uri.Query.TrimStart('?').Split('&'))
				if (!pair.StartsWith("platform=")) return Path.Combine(path, Uri.UnescapeDataString(pair.Substring(pair.IndexOf('=') + 1)));
			return path;
		}

		// Called at each frame start: a request made in one frame is done by the next (repeatable runs).
		internal static void Settle()
		{
			Task.WaitAll(busy.ToArray());
			busy.Clear();
		}

		async Task Fetch(WWWForm form)
		{
			try
			{
				var r = form == null ? await http.GetAsync(url) : await http.PostAsync(url, form.Content());
				data = await r.Content.ReadAsByteArrayAsync();
				if (!r.IsSuccessStatusCode) err = (int)r.StatusCode + " " + r.ReasonPhrase;
			}
			catch (Exception e) { err = e.Message; }
			done = true;
		}

		/// <summary>
		/// Ignores version and caches nothing, so each call downloads again.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

		public string url { get; }
		public bool isDone { get { return done; } }
		public float progress { get { return done ? 1 : 0; } }
		public string error { get { return done ? err : null; } }
		public string text { get { return done && data != null ? Encoding.UTF8.GetString(data) : ""; } }
		public AssetBundle assetBundle { get { return done && err == null ? bundle ?? (bundle = new AssetBundle(text)) : null; } }

		public void Dispose() { }
	}

	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		readonly List<Tuple<string, byte[], string, string>> files = new List<Tuple<string, byte[], string, string>>();

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType) { files.Add(Tuple.Create(fieldName, contents, fileName, mimeType)); }

		// Url-encoded fields, or multipart once binary data was added.
		internal HttpContent Content()
		{
			if (files.Count == 0) return new FormUrlEncodedContent(fields);
			var m = new MultipartFormDataContent();
			foreach (var f in fields) m.Add(new StringContent(f.Value), f.Key);
			foreach (var f in files)
			{
				var c = new ByteArrayContent(f.Item2);
				c.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(f.Item4 ?? "application/octet-stream");
				m.Add(c, f.Item1, f.Item3 ?? "file.dat");
			}
			return m;
		}
	}
}
