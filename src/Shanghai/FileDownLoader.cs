using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Shanghai
{
	/// <summary>
	/// Downloads files onto the device one at a time, in the order asked. QueueLength counts the
	/// files still waiting, not the one loading; currentProgress is that one's progress (0 to 1).
	/// </summary>
	public class FileDownLoader : MonoBehaviour
	{
		private class Request
		{
			public string url;
			public string path;
			public Action<bool> onFinished;
		}

		private static readonly Queue<Request> queue = new Queue<Request>();
		private static FileDownLoader instance;
		private static Request current;

		public static int QueueLength
		{
			get { return instance != null ? queue.Count : 0; }
		}

		public static bool isLoading
		{
			get { return instance != null && current != null; }
		}

		public static float currentProgress { get; private set; }

		/// <summary>
		/// Queues a download of url to path; onFinished receives whether the file was saved.
		/// </summary>
		public static void Download(string url, string path, Action<bool> onFinished)
		{
			if (instance == null)
			{
				// The loader went with the world (or never existed), and its work with it.
				queue.Clear();
				current = null;
				GameObject go = new GameObject("FileDownLoader");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<FileDownLoader>();
			}
			queue.Enqueue(new Request { url = url, path = path, onFinished = onFinished });
			if (current == null)
			{
				instance.Next();
			}
		}

		/// <summary>
		/// Whether path is being downloaded or waits to be.
		/// </summary>
		public static bool IsQueued(string path)
		{
			if (instance == null)
			{
				return false;
			}
			if (current != null && current.path == path)
			{
				return true;
			}
			foreach (Request request in queue)
			{
				if (request.path == path)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Drops every download, the current one too, without calling back.
		/// </summary>
		public static void Cancel()
		{
			queue.Clear();
			current = null;
			currentProgress = 0f;
			if (instance != null)
			{
				instance.StopAllCoroutines();
			}
		}

		private void Next()
		{
			if (queue.Count == 0)
			{
				return;
			}
			current = queue.Dequeue();
			StartCoroutine(Load(current));
		}

		private IEnumerator Load(Request request)
		{
			currentProgress = 0f;
			bool isSaved = false;
			using (WWW www = new WWW(request.url))
			{
				while (!www.isDone)
				{
					currentProgress = www.progress;
					yield return null;
				}
				if (string.IsNullOrEmpty(www.error))
				{
					try
					{
						Directory.CreateDirectory(Path.GetDirectoryName(request.path));
						File.WriteAllBytes(request.path, www.bytes);
						isSaved = true;
					}
					catch (IOException e)
					{
						Obnedor.DeviceConsole.Log("-SH-:FileDownLoader::Load " + e.Message);
					}
				}
				else
				{
					Obnedor.DeviceConsole.Log("-SH-:FileDownLoader::Load " + request.url + " : " + www.error);
				}
			}
			currentProgress = 1f;
			current = null;
			if (request.onFinished != null)
			{
				request.onFinished(isSaved);
			}
			if (current == null)
			{
				Next();
			}
		}
	}
}
