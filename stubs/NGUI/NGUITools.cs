// Stands in for NGUI's NGUITools, NGUIMath and RealTime: adding children and widgets, layers,
// destruction, widget bounds and colliders, and the unscaled frame time.
using UnityEngine;

public static class NGUITools
{
	// A new empty child, at the parent's origin and on its layer.
	public static GameObject AddChild(this GameObject parent)
	{
		var go = new GameObject();
		Attach(parent, go);
		return go;
	}

	// A copy of the prefab (named as the prefab) as a child, at the parent's origin and on its layer.
	public static GameObject AddChild(this GameObject parent, GameObject prefab)
	{
		var go = Object.Instantiate(prefab);
		go.name = prefab.name;
		Attach(parent, go);
		return go;
	}

	// A new child named after the component type, holding that component.
	public static T AddChild<T>(this GameObject parent) where T : Component
	{
		GameObject go = AddChild(parent);
		go.name = typeof(T).Name;
		return go.AddComponent<T>();
	}

	static void Attach(GameObject parent, GameObject go)
	{
		if (parent == null) return;
		Transform t = go.transform;
		t.SetParent(parent.transform, false);
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
	}

	public static UISprite AddSprite(GameObject go, UIAtlas atlas, string spriteName) { return AddSprite(go, atlas, spriteName, int.MaxValue); }

	// A new child "Sprite" with the atlas's sprite; depth int.MaxValue puts it above the
	// object's other widgets.
	public static UISprite AddSprite(GameObject go, UIAtlas atlas, string spriteName, int depth)
	{
		if (depth == int.MaxValue) depth = CalculateNextDepth(go);
		UISprite sprite = AddChild<UISprite>(go);
		sprite.name = "Sprite";
		sprite.depth = depth;
		sprite.atlas = atlas;
		sprite.spriteName = spriteName;
		return sprite;
	}

	static int CalculateNextDepth(GameObject go)
	{
		int depth = -1;
		foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>()) depth = Mathf.Max(depth, w.depth);
		return depth + 1;
	}

	// A box collider around the object's widgets, so that it takes taps.
	public static BoxCollider AddWidgetCollider(GameObject go)
	{
		BoxCollider box = go.GetComponent<BoxCollider>();
		if (box == null) box = go.AddComponent<BoxCollider>();
		UpdateWidgetCollider(go);
		return box;
	}

	// Fits the object's box collider to its widgets again.
	public static void UpdateWidgetCollider(GameObject go)
	{
		BoxCollider box = go.GetComponent<BoxCollider>();
		if (box == null) return;
		Bounds b = NGUIMath.CalculateRelativeWidgetBounds(go.transform);
		box.center = b.center;
		box.size = new Vector3(b.size.x, b.size.y, 0f);
	}

	// The object leaves its parent at once (deactivated); it is destroyed at the end of the frame.
	public static void Destroy(Object obj)
	{
		if (obj == null) return;
		if (obj is Transform) obj = ((Transform)obj).gameObject;
		var go = obj as GameObject;
		if (go != null)
		{
			go.SetActive(false);
			go.transform.parent = null;
		}
		Object.Destroy(obj);
	}

	// The first T on the object or one of its parents.
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}

	public static void SetActive(GameObject go, bool state)
	{
		if (go != null) go.SetActive(state);
	}

	// Puts the object and all its children on the layer.
	public static void SetLayer(GameObject go, int layer)
	{
		go.layer = layer;
		foreach (Transform child in go.transform) SetLayer(child.gameObject, layer);
	}
}

public static class NGUIMath
{
	// The bounds of the enabled widgets under the transform (itself included), in its space.
	// A widget covers width x height around its position. No widgets give empty bounds at 0.
	public static Bounds CalculateRelativeWidgetBounds(Transform trans)
	{
		bool any = false;
		var b = new Bounds(Vector3.zero, Vector3.zero);
		foreach (UIWidget w in trans.GetComponentsInChildren<UIWidget>())
		{
			if (!w.enabled) continue;
			float hx = w.width * 0.5f, hy = w.height * 0.5f;
			foreach (var corner in new[] { new Vector3(-hx, -hy), new Vector3(-hx, hy), new Vector3(hx, hy), new Vector3(hx, -hy) })
			{
				Vector3 p = trans.InverseTransformPoint(w.transform.TransformPoint(corner));
				if (!any) { b = new Bounds(p, Vector3.zero); any = true; }
				else b.Encapsulate(p);
			}
		}
		return b;
	}
}

public static class RealTime
{
	// Real time, not affected by Time.timeScale.
	public static float time { get { return Time.realtimeSinceStartup; } }

	public static float deltaTime { get { return Time.unscaledDeltaTime; } }
}
