using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Shanghai
{
	/// <summary>
	/// Runs a loader's requests one at a time, in the order asked, on a loader object that lives
	/// across scenes. QueueLength counts the requests still waiting, not the one running;
	/// currentProgress is that one's progress (0 to 1).
	/// </summary>
	public abstract class SerialLoader<TLoader, TRequest> : MonoBehaviour
		where TLoader : SerialLoader<TLoader, TRequest>
		where TRequest : class
	{
		protected static readonly Queue<TRequest> queue = new Queue<TRequest>();
		protected static TLoader instance;
		protected static TRequest current;

		public static int QueueLength
		{
			get { return instance != null ? queue.Count : 0; }
		}

		public static bool isLoading
		{
			get { return instance != null && current != null; }
		}

		public static float currentProgress { get; protected set; }

		protected static void Enqueue(TRequest request)
		{
			if (instance == null)
			{
				// The loader went with the world (or never existed), and its work with it.
				queue.Clear();
				current = null;
				GameObject go = new GameObject(typeof(TLoader).Name);
				DontDestroyOnLoad(go);
				instance = go.AddComponent<TLoader>();
			}
			queue.Enqueue(request);
			if (current == null)
			{
				instance.Next();
			}
		}

		private void Next()
		{
			if (queue.Count == 0)
			{
				return;
			}
			current = queue.Dequeue();
			currentProgress = 0f;
			StartCoroutine(Run(current));
		}

		/// <summary>
		/// Does the request's work and ends with Finish.
		/// </summary>
		protected abstract IEnumerator Run(TRequest request);

		/// <summary>
		/// Ends the current request: calls back with its result, then starts the next one (unless
		/// the callback has already done so).
		/// </summary>
		protected void Finish(Action<bool> callback, bool result)
		{
			currentProgress = 1f;
			current = null;
			if (callback != null)
			{
				callback(result);
			}
			if (current == null)
			{
				Next();
			}
		}
	}
}
