// Stand-in for the native side of the device and SDK plugins calling back into Unity: a native
// plugin answers on its own thread and Unity hands the answer to the game on a later frame
// (UnitySendMessage, or the SDK's C# events). Here the answers wait in a queue that a hidden
// DontDestroyOnLoad object runs at its Update; a call made in frame N is answered in frame N+1 or
// later, never inside the call. Player.Reset() destroys that object: the next plugin call makes a
// new one, drops the old queue and starts a new run (Run), at which each plugin forgets its state.
using System;
using System.Collections.Generic;
using UnityEngine;

static class NativeCallbacks
{
	class Answer { public int frame; public Action action; }

	static readonly List<Answer> queue = new List<Answer>();
	static GameObject host;
	static int run;

	// The number of the current app run; it changes after Player.Reset().
	internal static int Run
	{
		get
		{
			Ensure();
			return run;
		}
	}

	static void Ensure()
	{
		if (host != null) return;
		queue.Clear();
		run++;
		host = new GameObject("NativePluginCallbacks");
		host.AddComponent<NativeCallbacksHost>();
		UnityEngine.Object.DontDestroyOnLoad(host);
	}

	// Queues an answer for a later frame.
	internal static void Later(Action action)
	{
		Ensure();
		queue.Add(new Answer { frame = Time.frameCount, action = action });
	}

	// Sends a string message to the named object, as UnitySendMessage does, on a later frame.
	internal static void SendLater(string objectName, string method, string message)
	{
		Later(() =>
		{
			GameObject target = GameObject.Find(objectName);
			if (target == null) Debug.LogError("SendMessage: object " + objectName + " not found!");
			else target.SendMessage(method, message);
		});
	}

	internal static void SendLater(GameObject target, string method, string message)
	{
		Later(() =>
		{
			if (target != null) target.SendMessage(method, message);
		});
	}

	// Runs the answers queued before this frame; what they ask in turn waits for the next frame.
	internal static void Pump()
	{
		int frame = Time.frameCount;
		for (int i = 0; i < queue.Count;)
		{
			Answer a = queue[i];
			if (a.frame >= frame) { i++; continue; }
			queue.RemoveAt(i);
			try { a.action(); }
			catch (Exception e) { Debug.LogException(e); }
		}
	}
}

class NativeCallbacksHost : MonoBehaviour
{
	void Update() { NativeCallbacks.Pump(); }
}
