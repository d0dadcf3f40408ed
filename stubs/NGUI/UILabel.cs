// Stands in for NGUI's UILabel: a widget that holds its text and font settings. There are no
// font metrics: printedSize counts each character one font size wide and each line one font
// size high, plus the line spacing.
using UnityEngine;

public class UILabel : UIWidget
{
	[SerializeField] string mText = "";
	[SerializeField] int mFontSize = 16;
	[SerializeField] int mSpacingY = 0;
	[SerializeField] Color mEffectColor = Color.black;

	public string text { get { return mText; } set { mText = value ?? ""; } }

	public int fontSize { get { return mFontSize; } set { mFontSize = value; } }

	public int spacingY { get { return mSpacingY; } set { mSpacingY = value; } }

	// The colour of the shadow or outline.
	public Color effectColor { get { return mEffectColor; } set { mEffectColor = value; } }

	public Vector2 printedSize
	{
		get
		{
			if (mText.Length == 0) return Vector2.zero;
			string[] lines = mText.Split('\n');
			int longest = 0;
			foreach (var line in lines) longest = Mathf.Max(longest, line.Length);
			return new Vector2(longest * mFontSize, lines.Length * mFontSize + (lines.Length - 1) * mSpacingY);
		}
	}
}
