// Stand-in for Unity's scene management. A scene has content only if the host registered a
// builder for it (Player.RegisterScene); loading one with none is recorded in
// Player.lastSceneWithoutBuilder. A load takes effect at the start of the next frame, as in
// Unity: a single load destroys every object that is not DontDestroyOnLoad, runs the builder and
// makes the scene active; an additive load adds an empty scene. Names match without regard to
// case, as in Unity; a loaded scene bears its registered name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	// A load or unload in progress; a coroutine that yields it waits until isDone.
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;

		internal static AsyncOperation Done() { return new AsyncOperation { isDone = true, progress = 1f }; }
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public struct Scene
	{
		internal int handle;

		public string name { get { return SceneManager.Info(handle)?.name; } }
		public int buildIndex { get { return SceneManager.Info(handle)?.buildIndex ?? -1; } }
		public bool isLoaded { get { return SceneManager.Info(handle)?.loaded ?? false; } }
		public bool IsValid() { return SceneManager.Info(handle) != null; }

		public static bool operator ==(Scene a, Scene b) { return a.handle == b.handle; }
		public static bool operator !=(Scene a, Scene b) { return a.handle != b.handle; }
		public override bool Equals(object other) { return other is Scene s && s.handle == handle; }
		public override int GetHashCode() { return handle; }
	}

	public static class SceneManager
	{
		internal class SceneInfo { public int handle; public string name; public int buildIndex; public bool loaded; }
		class Request { public string name; public int buildIndex; public LoadSceneMode mode; public AsyncOperation op; }

		internal static readonly Dictionary<int, (string name, Action build)> builders = new Dictionary<int, (string, Action)>();
		static readonly List<SceneInfo> scenes = new List<SceneInfo>();
		static readonly List<Request> requests = new List<Request>();
		static SceneInfo active;
		static int nextHandle = 1;

		internal static SceneInfo Info(int handle) { return scenes.FirstOrDefault(s => s.handle == handle); }

		static Scene Of(SceneInfo info) { return new Scene { handle = info?.handle ?? 0 }; }

		public static Scene GetActiveScene()
		{
			// Before any load the player runs an empty untitled scene.
			if (active == null) active = Add("", -1);
			return Of(active);
		}

		public static bool SetActiveScene(Scene scene)
		{
			var info = Info(scene.handle);
			if (info == null || !info.loaded) return false;
			active = info;
			return true;
		}

		public static Scene GetSceneByName(string name) { return Of(scenes.FirstOrDefault(s => s.loaded && s.name == name)); }

		public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex, LoadSceneMode.Single); }
		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { Enqueue(NameOf(sceneBuildIndex), sceneBuildIndex, mode); }
		public static void LoadScene(string sceneName, LoadSceneMode mode) { Enqueue(sceneName, IndexOf(sceneName), mode); }

		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) { return Enqueue(NameOf(sceneBuildIndex), sceneBuildIndex, mode); }
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return Enqueue(sceneName, IndexOf(sceneName), mode); }

		public static AsyncOperation UnloadSceneAsync(string sceneName)
		{
			var info = scenes.FirstOrDefault(s => s.loaded && s.name == sceneName && s != active);
			if (info == null) return null;
			info.loaded = false;
			scenes.Remove(info);
			return AsyncOperation.Done();
		}

		static string NameOf(int buildIndex) { return builders.TryGetValue(buildIndex, out var b) ? b.name : null; }

		static int IndexOf(string name)
		{
			foreach (var b in builders) if (string.Equals(b.Value.name, name, StringComparison.OrdinalIgnoreCase)) return b.Key;
			return -1;
		}

		static AsyncOperation Enqueue(string name, int buildIndex, LoadSceneMode mode)
		{
			var op = new AsyncOperation();
			requests.Add(new Request { name = name ?? buildIndex.ToString(), buildIndex = buildIndex, mode = mode, op = op });
			return op;
		}

		static SceneInfo Add(string name, int buildIndex)
		{
			var info = new SceneInfo { handle = nextHandle++, name = name, buildIndex = buildIndex, loaded = true };
			scenes.Add(info);
			return info;
		}

		// Called by Player.RunFrame at the start of each frame.
		internal static void RunPendingLoads()
		{
			foreach (var r in requests.ToArray())
			{
				if (!r.op.allowSceneActivation) { r.op.progress = 0.9f; continue; }
				requests.Remove(r);
				Load(r);
				r.op.progress = 1f;
				r.op.isDone = true;
			}
		}

		static void Load(Request r)
		{
			bool hasBuilder = r.buildIndex >= 0 && builders.ContainsKey(r.buildIndex);
			if (r.mode == LoadSceneMode.Additive)
			{
				Add(r.name, r.buildIndex);
				return;
			}
			foreach (var go in GameObject.All.ToArray())
				if (!go.destroyed && go.transform.parent == null && !go.dontDestroyOnLoad) go.DestroyNow();
			foreach (var s in scenes) s.loaded = false;
			scenes.Clear();
			active = Add(hasBuilder ? builders[r.buildIndex].name : r.name, r.buildIndex);
			if (hasBuilder) builders[r.buildIndex].build();
			else Player.lastSceneWithoutBuilder = r.name;
		}

		internal static void Reset()
		{
			builders.Clear();
			scenes.Clear();
			requests.Clear();
			active = null;
		}
	}
}
