// Stands in for NGUI's UIScrollView, UIDragScrollView, UIGrid, UIWrapContent, UICenterOnChild and
// UIAnchor. A scroll view moves its panel's content against the panel's clip region (the
// content's bounds come from its widgets); a grid lays out its children in cells; a wrap
// content lines them up by their position. There are no drags or springs: moves are instant.
using System.Collections.Generic;
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical, Unrestricted }

	public Movement movement = Movement.Horizontal;
	public bool restrictWithinPanel = true;
	public UIProgressBar horizontalScrollBar;
	public UIProgressBar verticalScrollBar;

	UIPanel panel { get { return GetComponent<UIPanel>(); } }

	bool canMoveHorizontally { get { return movement != Movement.Vertical; } }
	bool canMoveVertically { get { return movement != Movement.Horizontal; } }

	// The content's bounds in the scroll view's space.
	Bounds bounds { get { return NGUIMath.CalculateRelativeWidgetBounds(transform); } }

	// The clip region in the scroll view's space: min x, min y, max x, max y.
	Vector4 area
	{
		get
		{
			UIPanel p = panel;
			if (p == null) return new Vector4(-Screen.width * 0.5f, -Screen.height * 0.5f, Screen.width * 0.5f, Screen.height * 0.5f);
			Vector4 r = p.baseClipRegion;
			float cx = r.x + p.clipOffset.x, cy = r.y + p.clipOffset.y;
			return new Vector4(cx - r.z * 0.5f, cy - r.w * 0.5f, cx + r.z * 0.5f, cy + r.w * 0.5f);
		}
	}

	// True when the content is taller than the clip region.
	public bool shouldMoveVertically
	{
		get { Vector4 a = area; return bounds.size.y - (a.w - a.y) > 0.5f; }
	}

	// Moves the content, keeping the clip region where it is on screen.
	void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		UIPanel p = panel;
		if (p != null) p.clipOffset = new Vector2(p.clipOffset.x - relative.x, p.clipOffset.y - relative.y);
	}

	// How far the content must move on one axis: content larger than the region covers it,
	// smaller content stays inside it.
	static float Constrain(float min, float max, float areaMin, float areaMax)
	{
		bool larger = max - min > areaMax - areaMin;
		if (larger ? min > areaMin : min < areaMin) return areaMin - min;
		if (larger ? max < areaMax : max > areaMax) return areaMax - max;
		return 0f;
	}

	public bool RestrictWithinBounds(bool instant) { return RestrictWithinBounds(instant, true, true); }

	// Moves the content back within the clip region; true if it had to move.
	public bool RestrictWithinBounds(bool instant, bool horizontal, bool vertical)
	{
		Bounds b = bounds;
		Vector4 a = area;
		var offset = new Vector3(
			horizontal ? Constrain(b.min.x, b.max.x, a.x, a.z) : 0f,
			vertical ? Constrain(b.min.y, b.max.y, a.y, a.w) : 0f, 0f);
		if (offset.sqrMagnitude <= 0.1f) return false;
		MoveRelative(offset);
		UpdateScrollbars(false);
		return true;
	}

	// Puts the content's top left corner at the clip region's top left corner.
	public void ResetPosition()
	{
		Bounds b = bounds;
		Vector4 a = area;
		MoveRelative(new Vector3(canMoveHorizontally ? a.x - b.min.x : 0f, canMoveVertically ? a.w - b.max.y : 0f, 0f));
		UpdateScrollbars(false);
	}

	// A scroll wheel step: moves the content by delta along the way it scrolls.
	public void Scroll(float delta)
	{
		if (delta == 0f || !enabled) return;
		MoveRelative(canMoveVertically ? new Vector3(0f, delta, 0f) : new Vector3(-delta, 0f, 0f));
		if (restrictWithinPanel) RestrictWithinBounds(true);
	}

	// A press on the content; on release the content goes back within the clip region.
	public void Press(bool pressed)
	{
		if (!pressed && restrictWithinPanel && enabled) RestrictWithinBounds(false);
	}

	public void UpdateScrollbars() { UpdateScrollbars(true); }

	// Sets the scroll bars' values from how far the content is scrolled.
	public void UpdateScrollbars(bool recalculateBounds)
	{
		Bounds b = bounds;
		Vector4 a = area;
		if (horizontalScrollBar != null) horizontalScrollBar.value = Amount(a.x - b.min.x, b.size.x - (a.z - a.x));
		if (verticalScrollBar != null) verticalScrollBar.value = Amount(b.max.y - a.w, b.size.y - (a.w - a.y));
	}

	static float Amount(float scrolled, float overflow)
	{
		return overflow > 0f ? Mathf.Clamp01(scrolled / overflow) : 0f;
	}
}

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;

	void OnPress(bool pressed)
	{
		if (scrollView != null && enabled) scrollView.Press(pressed);
	}
}

public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	// Cells on a line before the next line starts; 0 for one line.
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = false;
	// Set to lay the children out on the next Update.
	public bool repositionNow = false;

	void Start() { Reposition(); }

	void Update()
	{
		if (!repositionNow) return;
		repositionNow = false;
		Reposition();
	}

	// Lays the children out in sibling order, the first at the grid's origin, lines going down
	// (Horizontal) or right (Vertical).
	public void Reposition()
	{
		int i = 0;
		foreach (Transform t in transform)
		{
			if (hideInactive && !t.gameObject.activeSelf) continue;
			int x = maxPerLine > 0 ? i % maxPerLine : i;
			int y = maxPerLine > 0 ? i / maxPerLine : 0;
			float z = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * x, -cellHeight * y, z)
				: new Vector3(cellWidth * y, -cellHeight * x, z);
			i++;
		}
	}
}

public class UIWrapContent : MonoBehaviour
{
	// The distance between two neighbouring children.
	public int itemSize = 100;

	// Lines the children up itemSize apart, in the order of their positions along the way the
	// parent scroll view moves. Without a scroll view nothing moves.
	public void SortBasedOnScrollMovement()
	{
		UIScrollView scroll = NGUITools.FindInParents<UIScrollView>(gameObject);
		if (scroll == null) return;
		bool horizontal = scroll.movement == UIScrollView.Movement.Horizontal;
		var children = new List<Transform>();
		foreach (Transform t in transform) children.Add(t);
		children.Sort((a, b) => horizontal ? a.localPosition.x.CompareTo(b.localPosition.x) : b.localPosition.y.CompareTo(a.localPosition.y));
		for (int i = 0; i < children.Count; i++)
			children[i].localPosition = horizontal ? new Vector3(i * itemSize, 0f, 0f) : new Vector3(0f, -i * itemSize, 0f);
	}
}

// Centres the scroll view on its nearest child after a drag; there are no drags here.
public class UICenterOnChild : MonoBehaviour { }

// Keeps a widget at a side of the screen; the screen does not change here.
public class UIAnchor : MonoBehaviour { }
