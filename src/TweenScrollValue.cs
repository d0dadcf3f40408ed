using UnityEngine;

/// <summary>
/// Tweens the value of the UIScrollBar on the object.
/// </summary>
public class TweenScrollValue : UITweener
{
	public float from = 0f;
	public float to = 0f;

	private UIScrollBar mScrollBar;

	private UIScrollBar scrollBar
	{
		get
		{
			if (mScrollBar == null)
			{
				mScrollBar = GetComponent<UIScrollBar>();
			}
			return mScrollBar;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		if (scrollBar != null)
		{
			scrollBar.value = Mathf.Lerp(from, to, factor);
		}
	}

	/// <summary>
	/// Tweens from the bar's current value to the given one; a zero duration sets it at once.
	/// </summary>
	public static TweenScrollValue Begin(GameObject go, float value, float duration)
	{
		TweenScrollValue comp = UITweener.Begin<TweenScrollValue>(go, duration);
		comp.from = comp.scrollBar != null ? comp.scrollBar.value : value;
		comp.to = value;
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}
