// Stand-in for the Unity player's loop. The host (the example program or a test) calls
// Player.RunFrame for each frame; it runs pending scene loads, Start, Update, coroutines, Invoke,
// LateUpdate and the end-of-frame destruction in Unity's order. Nothing else in the game calls
// this class. Host entries:
//   RunFrame(dt), Reset()                    drive the loop; start a fresh world
//   RegisterScene(buildIndex, name, build)   a scene's content: build() creates its objects
//   lastSceneWithoutBuilder                  the last scene loaded (single) that had no builder
//   Pause(bool)                              sends OnApplicationPause(paused) to every object
//   SetTouches(touches)                      what Input reports until the next call
//   quitRequested, openedURLs                Application.Quit was called; what OpenURL was given
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Player
	{
		class InvokeEntry { public MonoBehaviour target; public string method; public float due; }
		class DestroyEntry { public Object target; public float due; }

		static readonly List<Behaviour> pendingStart = new List<Behaviour>();
		static readonly HashSet<Behaviour> started = new HashSet<Behaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		static readonly List<DestroyEntry> destroys = new List<DestroyEntry>();

		// True once Application.Quit was called; the host stops its loop.
		public static bool quitRequested { get; internal set; }

		// Every address given to Application.OpenURL, in order.
		public static readonly List<string> openedURLs = new List<string>();

		// The name (or, for an unknown build index, the index) of the last single scene load
		// that found no builder; null if none.
		public static string lastSceneWithoutBuilder { get; internal set; }

		// Registers the builder of a scene: a load by name or index runs build() to create it.
		public static void RegisterScene(int buildIndex, string name, Action build)
		{
			SceneManagement.SceneManager.builders[buildIndex] = (name, build);
		}

		// The application goes to the background (true) or comes back (false).
		public static void Pause(bool paused) { SendToAll("OnApplicationPause", paused); }

		// The touches Input reports from now on (none for an empty call).
		public static void SetTouches(params Touch[] touches) { Input.touches = touches ?? new Touch[0]; }

		// Runs one frame that lasts deltaTime seconds of real time.
		public static void RunFrame(float deltaTime)
		{
			Time.Advance(deltaTime);
			SceneManagement.SceneManager.RunPendingLoads();
			ResumeCoroutines(CoroutineWait.FixedUpdate);
			RunPendingStarts();
			ForEachBehaviour("Update");
			RunInvokes();
			ResumeCoroutines(CoroutineWait.Frame);
			RunPendingStarts();
			ForEachBehaviour("LateUpdate");
			ResumeCoroutines(CoroutineWait.EndOfFrame);
			RunDestroys();
		}

		// Sends a message to every MonoBehaviour of every live object (OnApplicationPause/Quit).
		public static void SendToAll(string message, object value)
		{
			foreach (var go in GameObject.All.ToArray())
				if (!go.destroyed && go.activeInHierarchy) Messages.Send(go, message, value);
		}

		// Destroys every object and forgets all pending work; the clock starts again.
		public static void Reset()
		{
			foreach (var go in GameObject.All.ToArray()) if (go.transform.parent == null) go.DestroyNow();
			GameObject.All.Clear();
			pendingStart.Clear();
			started.Clear();
			coroutines.Clear();
			invokes.Clear();
			destroys.Clear();
			quitRequested = false;
			openedURLs.Clear();
			lastSceneWithoutBuilder = null;
			Input.touches = new Touch[0];
			Time.Reset();
			Random.Reset();
			SceneManagement.SceneManager.Reset();
			ResourceReader.Reset();
			PlayerPrefs.Reset();
			DataFolder.Reset();
			Application.targetFrameRate = -1;
		}

		// ---- object life ----

		internal static void Activated(GameObject go)
		{
			if (go.destroyed || !go.rawActive) return;
			foreach (var c in go.components.ToArray())
			{
				if (c.destroyed || !go.activeInHierarchy) break;
				Awaken(c);
			}
			foreach (var child in go.transform.children.ToArray())
				if (go.activeInHierarchy) Activated(child.gameObject);
		}

		internal static void Awaken(Component c)
		{
			if (!c.awoken)
			{
				c.awoken = true;
				if (c is MonoBehaviour) Messages.Call(c, "Awake");
			}
			if (c is Behaviour b && b.rawEnabled && !b.destroyed && b.gameObject.activeInHierarchy) Enabled(b);
		}

		internal static void Enabled(Behaviour b)
		{
			if (!started.Contains(b) && !pendingStart.Contains(b)) pendingStart.Add(b);
			if (b is MonoBehaviour) Messages.Call(b, "OnEnable");
		}

		internal static void Disabled(Behaviour b)
		{
			if (b is MonoBehaviour) Messages.Call(b, "OnDisable");
		}

		internal static void Deactivated(GameObject go)
		{
			foreach (var child in go.transform.children.ToArray())
				if (child.gameObject.rawActive) Deactivated(child.gameObject);
			foreach (var c in go.components.ToArray())
			{
				if (c is Behaviour b && b.awoken && b.rawEnabled && !b.destroyed) Disabled(b);
				if (c is MonoBehaviour mb) StopAll(mb);
			}
		}

		internal static void DestroyedComponent(Component c, bool disable)
		{
			if (disable && c is Behaviour b && b.awoken && b.rawEnabled && b.gameObject.activeInHierarchy) Disabled(b);
			if (c is MonoBehaviour mb)
			{
				StopAll(mb);
				invokes.RemoveAll(i => i.target == (object)mb);
				if (mb.awoken) Messages.Call(mb, "OnDestroy");
			}
			pendingStart.Remove(c as Behaviour);
			started.Remove(c as Behaviour);
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			destroys.Add(new DestroyEntry { target = obj, due = Time.time + delay });
		}

		static void RunDestroys()
		{
			foreach (var d in destroys.ToArray())
			{
				if (d.due > Time.time) continue;
				destroys.Remove(d);
				if (!ReferenceEquals(d.target, null) && !d.target.destroyed) d.target.DestroyNow();
			}
		}

		// ---- Start and Update ----

		static void RunPendingStarts()
		{
			foreach (var b in pendingStart.ToArray())
			{
				if (b.destroyed || !b.rawEnabled || !b.gameObject.activeInHierarchy) continue;
				pendingStart.Remove(b);
				started.Add(b);
				if (!(b is MonoBehaviour mb)) continue;
				var result = Messages.Call(mb, "Start");
				if (result is IEnumerator routine && !mb.destroyed && mb.gameObject.activeInHierarchy) mb.StartCoroutine(routine);
			}
		}

		static void ForEachBehaviour(string message)
		{
			foreach (var go in GameObject.All.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				foreach (var c in go.components.ToArray())
				{
					if (!(c is MonoBehaviour mb) || mb.destroyed || !mb.rawEnabled || !started.Contains(mb)) continue;
					if (!go.activeInHierarchy) break;
					if (Messages.Find(mb.GetType(), message, null) != null) Messages.Call(mb, message);
				}
			}
		}

		// ---- Invoke ----

		internal static void AddInvoke(MonoBehaviour target, string method, float delay)
		{
			invokes.Add(new InvokeEntry { target = target, method = method, due = Time.time + delay });
		}

		static void RunInvokes()
		{
			foreach (var i in invokes.ToArray())
			{
				if (i.due > Time.time) continue;
				invokes.Remove(i);
				if (i.target.destroyed) continue;
				if (Messages.Find(i.target.GetType(), i.method, null) == null)
					Debug.LogError("Trying to Invoke method: " + i.target.GetType().Name + "." + i.method + " couldn't be called.");
				else Messages.Call(i.target, i.method);
			}
		}

		// ---- coroutines ----

		internal static void StartCoroutine(Coroutine co)
		{
			coroutines.Add(co);
			Step(co);
		}

		internal static void StopCoroutine(Coroutine co)
		{
			co.done = true;
			if (co.child != null) StopCoroutine(co.child);
		}

		internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			foreach (var co in coroutines.ToArray()) if (co.owner == (object)owner && co.routine == routine) StopCoroutine(co);
		}

		internal static void StopCoroutine(MonoBehaviour owner, string methodName)
		{
			foreach (var co in coroutines.ToArray()) if (co.owner == (object)owner && co.methodName == methodName) StopCoroutine(co);
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (var co in coroutines.ToArray()) if (co.owner == (object)owner) co.done = true;
		}

		// Runs the routine up to its next yield and decides what it waits for.
		static void Step(Coroutine co)
		{
			object current;
			try
			{
				if (!co.routine.MoveNext()) { Finish(co); return; }
				current = co.routine.Current;
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				Finish(co);
				return;
			}
			if (co.done) return;
			co.current = current;
			co.startTime = Time.time;
			co.frame = Time.frameCount;
			co.child = null;
			if (current is IEnumerator nested && !(current is CustomYieldInstruction))
			{
				co.child = new Coroutine(co.owner, nested);
				StartCoroutine(co.child);
			}
		}

		static void Finish(Coroutine co)
		{
			co.done = true;
			coroutines.Remove(co);
		}

		enum CoroutineWait { FixedUpdate, Frame, EndOfFrame }

		static CoroutineWait WaitKind(object y)
		{
			if (y is WaitForFixedUpdate) return CoroutineWait.FixedUpdate;
			if (y is WaitForEndOfFrame) return CoroutineWait.EndOfFrame;
			return CoroutineWait.Frame;
		}

		static bool Ready(Coroutine co)
		{
			var y = co.current;
			if (co.child != null) return co.child.done;
			switch (y)
			{
				case null: return co.frame < Time.frameCount;
				case WaitForSeconds w: return Time.time - co.startTime >= w.seconds;
				case WaitForEndOfFrame _: return true;
				case WaitForFixedUpdate _: return co.frame < Time.frameCount;
				case Coroutine c: return c.done;
				case AsyncOperation a: return a.isDone;
				case CustomYieldInstruction c: return !c.keepWaiting;
				default: return co.frame < Time.frameCount;
			}
		}

		static void ResumeCoroutines(CoroutineWait kind)
		{
			foreach (var co in coroutines.ToArray())
			{
				if (co.done) { coroutines.Remove(co); continue; }
				if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { Finish(co); continue; }
				if (WaitKind(co.current) != kind || !Ready(co)) continue;
				Step(co);
			}
		}
	}
}
