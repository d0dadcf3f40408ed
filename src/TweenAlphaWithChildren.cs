using UnityEngine;

/// <summary>
/// Tweens the alpha of every widget on the object and below it.
/// </summary>
public class TweenAlphaWithChildren : UITweener
{
	public float from = 1f;
	public float to = 1f;

	private float mAlpha = 1f;

	/// <summary>
	/// The alpha last given to the widgets; setting it applies it at once.
	/// </summary>
	public float alpha
	{
		get { return mAlpha; }
		set
		{
			mAlpha = value;
			foreach (UIWidget widget in GetComponentsInChildren<UIWidget>(true))
			{
				widget.alpha = value;
			}
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		alpha = Mathf.Lerp(from, to, factor);
	}

	/// <summary>
	/// Tweens from the current alpha to the given one; a zero duration sets it at once.
	/// </summary>
	public static TweenAlphaWithChildren Begin(GameObject go, float duration, float alpha)
	{
		TweenAlphaWithChildren comp = UITweener.Begin<TweenAlphaWithChildren>(go, duration);
		comp.from = comp.alpha;
		comp.to = alpha;
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}
