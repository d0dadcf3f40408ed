/*
 * Reads, renumbers, shifts and restores the depth values of UIWidget components across a
 * GameObject hierarchy. SetRootDepth numbers every widget under a root one after another in
 * depth-first order, starting from an ancestor's depth. ObjectData builds a tree that mirrors the
 * transforms, fills each node's depth from its own or nearest ancestor widget, and orders children
 * by it. WidgetData lists snapshot each depth when built, so AddDepth can shift the live values
 * and ResetDepth on that same list can put them back.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIWidget_DepthController {
	public class ObjectData {
		public GameObject go;
		public UIWidget widget;
		public List<ObjectData> children = new List<ObjectData>();
		/// <summary>
		/// -1 until Sort fills it; it stays -1 for a node with no widget and no widget among its
		/// ancestors.
		/// </summary>
		public int depth = -1;

		public ObjectData() {
		}

		public bool hasChildren {
			get {
				return children.Count > 0;
			}
		}

		/// <summary>
		/// Children are filled recursively before being ordered, so each list is sorted on current
		/// depths, lowest first.
		/// </summary>
		public void Sort() {
			if (widget != null) {
				depth = widget.depth;
			} else {
				var parent_widget = GetParentWidget(go);
				if (parent_widget != null) {
					depth = parent_widget.depth;
				}
			}
			if (!hasChildren == true) {
				return;
			}
			foreach (var obj in children) {
				obj.Sort();
			}
			children.Sort(delegate (ObjectData A, ObjectData B) {
				if (A.depth == B.depth) {
					return 0;
				}
				return A.depth - B.depth;
			});
		}

		/// <summary>
		/// Writes back only on nodes that hold a widget; nodes without one are passed through to
		/// reach their children.
		/// </summary>
		public void SetDepth() {
			if (widget != null) {
				widget.depth = depth;
			}
			if (hasChildren == false) {
				return;
			}
			foreach (var obj in children) {
				obj.SetDepth();
			}
		}
	}

	/// <summary>
	/// Returns the next free depth: a root widget with two child widgets and depth 5 get 5, 6 and
	/// 7, and 8 is returned. With no widgets, depth comes back unchanged.
	/// </summary>
	public static int SetRootDepth(GameObject root, int depth) {
		int result_depth = depth;
		var widget_list = new List<UIWidget>();
		GetChildWidget(widget_list, root);
		if (widget_list == null || widget_list.Count == 0) {
			return depth;
		}
		foreach (var widget in widget_list) {
			widget.depth = result_depth;
			result_depth++;
		}

		return result_depth;
	}

	/// <summary>
	/// The first widget takes the same depth as the nearest ancestor widget, or 0 when there is
	/// none.
	/// </summary>
	public static void SetRootDepth(GameObject root) {
		var parent_widget = GetParentWidget(root);
		int def_depth = 0;
		if (parent_widget) {
			def_depth = parent_widget.depth;
		}
		SetRootDepth(root, def_depth);
	}

	/// <summary>
	/// Pre-order walk that includes the root itself; transform enumeration also visits inactive
	/// children.
	/// </summary>
	public static void GetChildWidget(List<UIWidget> list, GameObject root) {
		if (list == null) {
			list = new List<UIWidget>();
		}
		var widget = root.GetComponent<UIWidget>();
		if (widget) {
			list.Add(widget);
		}

		if (root.transform.childCount > 0) {
			foreach (Transform tr in root.transform) {
				GetChildWidget(list, tr.gameObject);
			}
		}
	}

	public static void GetChildren(List<Transform> list, Transform root) {
		if (list == null) {
			list = new List<Transform>();
		}
		list.Add(root);

		if (root.childCount > 0) {
			foreach (Transform tr in root) {
				GetChildren(list, tr);
			}
		}
	}

	/// <summary>
	/// The search starts at the parent, so a widget on current itself is not returned; null when no
	/// ancestor has one.
	/// </summary>
	public static UIWidget GetParentWidget(GameObject current) {
		UIWidget parent_widget = null;
		Transform tr = current.transform;
		while (tr.parent != null && parent_widget == null) {
			parent_widget = tr.parent.gameObject.GetComponent<UIWidget>();
			tr = tr.parent;
		}
		return parent_widget;
	}

	public static int GetSelfDepth(GameObject go) {
		UIWidget widget = go.GetComponent<UIWidget>();
		if (widget) {
			return widget.depth;
		}

		widget = GetParentWidget(go);
		if (widget) {
			return widget.depth;
		}

		return 0;
	}

	/// <summary>
	/// Makes one node for every transform, with widget null where none exists; depths are left for
	/// Sort to fill.
	/// </summary>
	public static ObjectData GetChildWidgetList(GameObject root) {
		var data = new ObjectData();

		data.go = root;
		data.widget = root.GetComponent<UIWidget>();
		if (root.transform.childCount > 0) {
			foreach (Transform tr in root.transform) {
				var child_data = GetChildWidgetList(tr.gameObject);
				data.children.Add(child_data);
			}
		}

		return data;
	}

	public class WidgetData {
		public UIWidget widget;
		public int depth;

		public WidgetData(UIWidget widget) {
			this.widget = widget;
			this.depth = widget.depth;
		}

		public WidgetData(UIWidget widget, int depth) {
			this.widget = widget;
			this.depth = depth;
		}
	}

	public static List<WidgetData> GetWidgetList(GameObject root) {
		var result = new List<WidgetData>();
		if (root == null) {
			return result;
		}

		var widget = root.GetComponent<UIWidget>();
		if (widget) {
			result.Add(new WidgetData(widget));
		}

		// The true argument includes inactive children, and the result also includes root's own
		// widget, which is already added above and so skipped.
		var widgets = root.GetComponentsInChildren<UIWidget>(true);
		foreach (var child in widgets) {
			if (child == widget) {
				continue;
			}
			result.Add(new WidgetData(child));
		}

		return result;
	}

	public static int GetMinDepth(GameObject root, int def = 0) {
		var list = GetWidgetList(root);
		return GetMinDepth(list, def);
	}

	public static int GetMinDepth(List<WidgetData> list, int def = 0) {
		if (list == null) {
			return def;
		}

		// An empty list gives int.MaxValue here; def applies only to a null list.
		int min_depth = int.MaxValue;
		foreach (var data in list) {
			if (data.widget.depth < min_depth) {
				min_depth = data.widget.depth;
			}
		}

		return min_depth;
	}

	public static int GetMaxDepth(GameObject root, int def = 0) {
		var list = GetWidgetList(root);
		return GetMaxDepth(list, def);
	}

	public static int GetMaxDepth(List<WidgetData> list, int def = 0) {
		if (list == null) {
			return def;
		}

		// An empty list gives int.MinValue here; def applies only to a null list.
		int max_depth = int.MinValue;
		foreach (var data in list) {
			if (data.widget.depth > max_depth) {
				max_depth = data.widget.depth;
			}
		}

		return max_depth;
	}

	public static void AddDepth(GameObject root, int addDepth) {
		var list = GetWidgetList(root);
		AddDepth(list, addDepth);
	}

	public static void AddDepth(List<WidgetData> list, int addDepth) {
		if (list == null) {
			return;
		}

		foreach (var data in list) {
			// Only live depths change; each WidgetData keeps its snapshot, so ResetDepth with this
			// same list restores the earlier values.
			data.widget.depth += addDepth;
		}
	}

	/// <summary>
	/// The list built here snapshots depths as they are now, so undoing an earlier AddDepth needs
	/// the list captured before it.
	/// </summary>
	public static void ResetDepth(GameObject root) {
		var list = GetWidgetList(root);
		ResetDepth(list);
	}

	public static void ResetDepth(List<WidgetData> list) {
		if (list == null) {
			return;
		}

		foreach (var data in list) {
			data.widget.depth = data.depth;
		}
	}
}
