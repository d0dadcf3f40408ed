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
	public class FileDownLoader : SerialLoader<FileDownLoader, FileDownLoader.Request>
	{
		public class Request
		{
			public string url;
			public string path;
			public Action<bool> onFinished;
		}

		/// <summary>
		/// Queues a download of url to path; onFinished receives whether the file was saved.
		/// </summary>
		public static void Download(string url, string path, Action<bool> onFinished)
		{
			Enqueue(new Request { url = url, path = path, onFinished = onFinished });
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

		protected override IEnumerator Run(Request request)
		{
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
			Finish(request.onFinished, isSaved);
		}
	}
}
