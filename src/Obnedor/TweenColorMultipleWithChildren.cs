using System.Collections.Generic;
using UnityEngine;

namespace Obnedor
{
	/// <summary>
	/// Tweens a colour that multiplies the own colour of every widget on the object and below it,
	/// so each widget keeps its hue (white leaves them as they are). Only red, green and blue are
	/// multiplied; the widgets' alpha is left to them.
	/// </summary>
	public class TweenColorMultipleWithChildren : UITweener
	{
		public Color from = Color.white;
		public Color to = Color.white;

		private Color mValue = Color.white;

		// Each widget's own colour, taken when the widget is first tweened.
		private readonly Dictionary<UIWidget, Color> startColors = new Dictionary<UIWidget, Color>();

		public Color value
		{
			get { return mValue; }
			set
			{
				mValue = value;
				foreach (UIWidget widget in GetComponentsInChildren<UIWidget>(true))
				{
					Color start;
					if (!startColors.TryGetValue(widget, out start))
					{
						start = widget.color;
						startColors.Add(widget, start);
					}
					widget.color = new Color(start.r * value.r, start.g * value.g, start.b * value.b, widget.color.a);
				}
			}
		}

		/// <summary>
		/// Takes the widgets' current colours as their own, e.g. after the game changed one.
		/// </summary>
		public void UpdateStartColor()
		{
			startColors.Clear();
			foreach (UIWidget widget in GetComponentsInChildren<UIWidget>(true))
			{
				startColors.Add(widget, widget.color);
			}
		}

		protected override void OnUpdate(float factor, bool isFinished)
		{
			value = Color.Lerp(from, to, factor);
		}

		/// <summary>
		/// Tweens from the current multiplier to the given one; a zero duration sets it at once.
		/// </summary>
		public static TweenColorMultipleWithChildren Begin(GameObject go, float duration, Color color)
		{
			TweenColorMultipleWithChildren comp = UITweener.Begin<TweenColorMultipleWithChildren>(go, duration);
			comp.from = comp.value;
			comp.to = color;
			if (duration <= 0f)
			{
				comp.Sample(1f, true);
				comp.enabled = false;
			}
			return comp;
		}
	}
}
