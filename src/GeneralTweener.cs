using System;
using UnityEngine;

/// <summary>
/// Tweens a plain float for values no tween covers, e.g. a camera zoom or a sprite height:
/// after the delay, onUpdate receives the value along the curve each frame, ending exactly on
/// "to", and then onFinished runs and the tweener removes itself.
/// </summary>
public class GeneralTweener : MonoBehaviour
{
	public AnimationCurve curve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

	private float from;
	private float to;
	private float duration;
	private float delay;
	private float time;
	private Action<float> onUpdate;
	private Action onFinished;

	public static GeneralTweener Begin(GameObject go, float from, float to, float duration, float delay, Action<float> onUpdate, Action onFinished = null)
	{
		GeneralTweener tweener = go.AddComponent<GeneralTweener>();
		tweener.from = from;
		tweener.to = to;
		tweener.duration = duration;
		tweener.delay = delay;
		tweener.onUpdate = onUpdate;
		tweener.onFinished = onFinished;
		return tweener;
	}

	private void Update()
	{
		time += Time.deltaTime;
		float t = time - delay;
		if (t < 0f)
		{
			return;
		}
		bool isFinished = t >= duration;
		float factor = isFinished ? 1f : t / duration;
		if (onUpdate != null)
		{
			onUpdate(from + (to - from) * curve.Evaluate(factor));
		}
		if (isFinished)
		{
			enabled = false;
			Destroy(this);
			if (onFinished != null)
			{
				onFinished();
			}
		}
	}
}
