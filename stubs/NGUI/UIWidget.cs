// Stands in for NGUI's UIRect and UIWidget: the base of everything that is shown. A widget holds
// its colour (alpha included), size and depth; nothing is drawn.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }
}

public class UIWidget : UIRect
{
	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth = 0;
	[SerializeField] protected Vector4 mDrawRegion = new Vector4(0f, 0f, 1f, 1f);

	public Color color { get { return mColor; } set { mColor = value; } }

	public override float alpha { get { return mColor.a; } set { mColor.a = value; } }

	public int width { get { return mWidth; } set { mWidth = value; } }

	public int height { get { return mHeight; } set { mHeight = value; } }

	public int depth { get { return mDepth; } set { mDepth = value; } }

	// The part of the widget that is drawn, as fractions (left, bottom, right, top).
	public Vector4 drawRegion { get { return mDrawRegion; } set { mDrawRegion = value; } }

	// Asks for a redraw; nothing is drawn here.
	public virtual void MarkAsChanged() { }

	// Tells the widget that it was moved under another parent; it has no panel to look up again.
	public void ParentHasChanged() { }

	// Gives the widget the size of its content (the sprite's or the texture's).
	public virtual void MakePixelPerfect() { }
}
