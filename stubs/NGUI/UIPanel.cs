// Stands in for NGUI's UIPanel and UIDrawCall.Clipping: a panel holds the alpha and depth of
// its widgets and the region it clips them to; nothing is drawn.
using UnityEngine;

public class UIDrawCall : MonoBehaviour
{
	public enum Clipping { None = 0, SoftClip = 3, ConstrainButDontClip = 4 }
}

public class UIPanel : UIRect
{
	[SerializeField] float mAlpha = 1f;
	[SerializeField] int mDepth = 0;
	[SerializeField] UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
	[SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
	[SerializeField] Vector2 mClipOffset = Vector2.zero;

	public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }

	public int depth { get { return mDepth; } set { mDepth = value; } }

	public UIDrawCall.Clipping clipping { get { return mClipping; } set { mClipping = value; } }

	// The clip region before the scroll offset: centre x, centre y, width, height.
	public Vector4 baseClipRegion { get { return mClipRange; } set { mClipRange = value; } }

	// How far a scroll view has moved the clip region.
	public Vector2 clipOffset { get { return mClipOffset; } set { mClipOffset = value; } }

	// Rebuilds the draw calls; there are none.
	public void Refresh() { }
}
