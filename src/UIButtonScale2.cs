using UnityEngine;

/// <summary>
/// Scales the target up while the button is pressed and back when it is released or this is
/// disabled.
/// </summary>
public class UIButtonScale2 : MonoBehaviour
{
	[SerializeField]
	private Transform tweenTarget;

	[SerializeField]
	private Vector3 pressed = new Vector3(1.05f, 1.05f, 1.05f);

	[SerializeField]
	private float duration = 0.2f;

	private Vector3 baseScale;
	private bool isStarted = false;

	private void Start()
	{
		if (isStarted)
		{
			return;
		}
		isStarted = true;
		if (tweenTarget == null)
		{
			tweenTarget = transform;
		}
		baseScale = tweenTarget.localScale;
	}

	private void OnPress(bool isPressed)
	{
		if (!enabled)
		{
			return;
		}
		Start();
		Vector3 scale = isPressed ? new Vector3(baseScale.x * pressed.x, baseScale.y * pressed.y, baseScale.z * pressed.z) : baseScale;
		TweenScale.Begin(tweenTarget.gameObject, duration, scale);
	}

	private void OnDisable()
	{
		if (!isStarted)
		{
			return;
		}
		TweenScale tween = tweenTarget.GetComponent<TweenScale>();
		if (tween != null)
		{
			tween.enabled = false;
		}
		tweenTarget.localScale = baseScale;
	}
}
