using System;
using UnityEngine;

/// <summary>
/// Runs a lambda as an EventDelegate callback owned by a GameObject: the callback is a
/// component of that object, so it no longer runs once the object is destroyed. By default it
/// runs once and then removes itself; a persistent one runs each time its list fires.
/// </summary>
public class LambdaCallback : MonoBehaviour
{
	private Action action;
	private bool isPersistent;

	public static LambdaCallback Create(GameObject owner, Action action, bool isPersistent = false)
	{
		LambdaCallback callback = owner.AddComponent<LambdaCallback>();
		callback.action = action;
		callback.isPersistent = isPersistent;
		return callback;
	}

	public void Exec()
	{
		Action run = action;
		if (!isPersistent && run != null)
		{
			// Cleared at once, so a list that fires again before the component is gone does not
			// run it twice.
			action = null;
			Destroy(this);
		}
		if (run != null)
		{
			run();
		}
	}

	public static implicit operator EventDelegate.Callback(LambdaCallback callback)
	{
		return callback.Exec;
	}
}
