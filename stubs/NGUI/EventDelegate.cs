// Stands in for NGUI's EventDelegate: a call kept in a list (a tween's onFinished, a toggle's or
// an input's onChange). It is either a code callback or a target component and a method name,
// the serialized form a prefab fills in (`{"target":"#Path","method":"OnClick"}`). A callback
// on a component keeps that component as its target and no longer runs once it is destroyed.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	[SerializeField] MonoBehaviour mTarget;
	[SerializeField] string mMethodName;

	// A one-shot delegate leaves its list once it has run.
	public bool oneShot;

	[NonSerialized] Callback mCallback;

	public EventDelegate() { }

	public EventDelegate(Callback call)
	{
		mCallback = call;
		mTarget = call != null ? call.Target as MonoBehaviour : null;
		if (mTarget != null) mMethodName = call.Method.Name;
	}

	bool Matches(Callback call)
	{
		return mCallback != null && mCallback.Equals(call);
	}

	// Runs the call; false when there is nothing to run.
	public bool Execute()
	{
		if (mCallback != null)
		{
			if (!ReferenceEquals(mTarget, null) && mTarget == null) return false;
			mCallback();
			return true;
		}
		if (mTarget == null || string.IsNullOrEmpty(mMethodName)) return false;
		MethodInfo method = null;
		for (Type t = mTarget.GetType(); t != null && method == null; t = t.BaseType)
			method = t.GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
		if (method == null)
		{
			Debug.LogError("Could not find method '" + mMethodName + "' on " + mTarget.GetType());
			return false;
		}
		method.Invoke(mTarget, null);
		return true;
	}

	// Runs every delegate of the list in order; one-shot ones are removed after they ran.
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		for (int i = 0; i < list.Count; )
		{
			EventDelegate del = list[i];
			if (del == null) { list.RemoveAt(i); continue; }
			del.Execute();
			// A call may have changed the list (Set, Clear, Remove).
			if (i >= list.Count || list[i] != del) continue;
			if (del.oneShot) list.RemoveAt(i);
			else i++;
		}
	}

	// Replaces the list's content with the callback.
	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return null;
		list.Clear();
		var del = new EventDelegate(callback);
		list.Add(del);
		return del;
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback) { return Add(list, callback, false); }

	// Adds the callback unless the list holds it already.
	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		if (list == null) return null;
		foreach (var d in list) if (d != null && d.Matches(callback)) return d;
		var del = new EventDelegate(callback) { oneShot = oneShot };
		list.Add(del);
		return del;
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return false;
		int i = list.FindIndex(d => d != null && d.Matches(callback));
		if (i < 0) return false;
		list.RemoveAt(i);
		return true;
	}
}
