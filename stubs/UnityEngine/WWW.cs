// Stand-in for Unity's WWW (real HTTP through HttpClient; file:// reads the file), AssetBundle and
// Caching. A WWW is a yield instruction: a coroutine that yields it resumes once it is done, which
// is at the earliest in the frame after the one that made it, as in Unity (the engine, not the
// transfer, says a request is done). A downloaded asset bundle holds no assets (bundles can't be
// read here); with no bundle on the server the download fails with the server's error.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient client = new HttpClient();

		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		readonly int frame = Time.frameCount;
		readonly Task task;
		byte[] data = new byte[0];
		string failure;
		Dictionary<string, string> headers = new Dictionary<string, string>();
		AssetBundle bundle;

		public WWW(string url) : this(url, null, null) { }

		public WWW(string url, byte[] postData) : this(url, postData, null) { }

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			task = Task.Run(() => Fetch(url, postData, headers));
		}

		WWW(string url, AssetBundle cached)
		{
			this.url = url;
			bundle = cached;
			task = Task.CompletedTask;
		}

		async Task Fetch(string url, byte[] postData, Dictionary<string, string> requestHeaders)
		{
			try
			{
				var uri = new Uri(url);
				if (uri.IsFile) { data = File.ReadAllBytes(uri.LocalPath); return; }
				var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, uri);
				if (postData != null)
				{
					request.Content = new ByteArrayContent(postData);
					request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
				}
				if (requestHeaders != null)
				{
					foreach (var h in requestHeaders)
					{
						if (request.Content != null && h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
						{
							request.Content.Headers.Remove(h.Key);
							request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
						else request.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
				}
				using (var response = await client.SendAsync(request, cancel.Token))
				{
					var received = new Dictionary<string, string>();
					foreach (var h in response.Headers.Concat(response.Content.Headers)) received[h.Key] = string.Join(", ", h.Value);
					headers = received;
					data = await response.Content.ReadAsByteArrayAsync();
					if ((int)response.StatusCode >= 400) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				failure = e is OperationCanceledException ? "Aborted" : e.Message;
			}
		}

		public string url { get; }

		public bool isDone { get { return task.IsCompleted && Time.frameCount > frame; } }

		public float progress { get { return isDone ? 1f : 0f; } }

		public override bool keepWaiting { get { return !isDone; } }

		public string error { get { return isDone ? failure : null; } }

		public byte[] bytes { get { return isDone ? data : new byte[0]; } }

		public string text
		{
			get
			{
				var b = bytes;
				int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, skip, b.Length - skip);
			}
		}

		public Dictionary<string, string> responseHeaders { get { return isDone ? headers : new Dictionary<string, string>(); } }

		public AssetBundle assetBundle
		{
			get
			{
				if (bundle == null && isDone && failure == null && data.Length > 0) bundle = new AssetBundle { name = Path.GetFileNameWithoutExtension(new Uri(url).AbsolutePath) };
				return bundle;
			}
		}

		public void Dispose() { cancel.Cancel(); }

		// Form-style escaping, as Unity's: spaces become '+'.
		public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }

		// A bundle already downloaded with this version comes from the cache; else it is downloaded.
		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			AssetBundle cached;
			lock (Caching.bundles) Caching.bundles.TryGetValue((url, version), out cached);
			if (cached != null) return new WWW(url, cached);
			var www = new WWW(url);
			www.task.ContinueWith(_ => { var b = www.assetBundle; if (b != null) lock (Caching.bundles) Caching.bundles[(url, version)] = b; });
			return www;
		}
	}

	public class AssetBundle : Object
	{
		internal readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

		public Object mainAsset { get { return null; } }

		public bool Contains(string name) { return assets.ContainsKey(name); }

		public Object LoadAsset(string name, Type type)
		{
			return assets.TryGetValue(name, out var a) && type.IsInstanceOfType(a) ? a : null;
		}

		public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }

		public Object[] LoadAllAssets() { return assets.Values.ToArray(); }

		public void Unload(bool unloadAllLoadedObjects) { assets.Clear(); }
	}

	public static class Caching
	{
		internal static readonly Dictionary<(string, int), AssetBundle> bundles = new Dictionary<(string, int), AssetBundle>();

		public static bool ready { get { return true; } }

		public static bool IsVersionCached(string url, int version) { lock (bundles) return bundles.ContainsKey((url, version)); }

		public static bool CleanCache() { lock (bundles) bundles.Clear(); return true; }
	}
}
