using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Obnedor
{
	/// <summary>
	/// Loads a scene on the next frame, either in place of the current scenes (Change) or beside
	/// them (Additive), and runs onFinished once it is loaded. The loader lives on its own object
	/// that survives the change and is destroyed when done.
	/// </summary>
	public class SceneLoader : MonoBehaviour
	{
		public enum LoadType
		{
			Change,
			Additive,
		}

		public Action onFinished;

		private string sceneName;
		private LoadType loadType;

		public static SceneLoader Create(string sceneName, LoadType loadType)
		{
			GameObject go = new GameObject("SceneLoader " + sceneName);
			DontDestroyOnLoad(go);
			SceneLoader loader = go.AddComponent<SceneLoader>();
			loader.sceneName = sceneName;
			loader.loadType = loadType;
			return loader;
		}

		// Starts a frame after Create, so the caller can set onFinished first.
		private IEnumerator Start()
		{
			LoadSceneMode mode = loadType == LoadType.Additive ? LoadSceneMode.Additive : LoadSceneMode.Single;
			yield return SceneManager.LoadSceneAsync(sceneName, mode);
			if (onFinished != null)
			{
				onFinished();
			}
			Destroy(gameObject);
		}
	}
}
