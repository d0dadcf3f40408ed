using UnityEngine;

/// <summary>
/// Tweens the colour of every widget on the object and below it.
/// </summary>
public class TweenColorWithChildren : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	private Color mColor = Color.white;

	/// <summary>
	/// The colour last given to the widgets; setting it applies it at once.
	/// </summary>
	public Color color
	{
		get { return mColor; }
		set
		{
			mColor = value;
			foreach (UIWidget widget in GetComponentsInChildren<UIWidget>(true))
			{
				widget.color = value;
			}
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		color = Color.Lerp(from, to, factor);
	}

	/// <summary>
	/// Tweens from the current colour to the given one; a zero duration sets it at once.
	/// </summary>
	public static TweenColorWithChildren Begin(GameObject go, float duration, Color color)
	{
		TweenColorWithChildren comp = UITweener.Begin<TweenColorWithChildren>(go, duration);
		comp.from = comp.color;
		comp.to = color;
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}
