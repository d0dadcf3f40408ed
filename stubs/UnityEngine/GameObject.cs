// Stand-in for Unity's GameObject: components, activation with Awake/OnEnable/OnDisable,
// layer and tag, lookup by name, and SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal static readonly List<GameObject> All = new List<GameObject>();

		internal readonly List<Component> components = new List<Component>();
		internal bool dontDestroyOnLoad;
		internal bool isAsset;
		bool active = true;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			All.Add(this);
			var t = new Transform();
			t.gameObject = this;
			this.components.Add(t);
			foreach (var type in components) AddComponent(type);
		}

		// A tree built by Instantiate or a resource reader: no messages until Activate.
		internal static GameObject CreateDormant(string name)
		{
			var go = new GameObject(name);
			go.active = false;
			return go;
		}

		// A prefab read by Resources: outside the scene, never active, no messages.
		internal static GameObject CreateAsset(string name)
		{
			var go = new GameObject(name);
			All.Remove(go);
			go.isAsset = true;
			return go;
		}

		public Transform transform { get { return (Transform)components[0]; } }

		public GameObject gameObject { get { return this; } }

		/// <summary>
		/// Any int is stored here, while Unity's GameObject accepts only layers 0 to 31.
		/// </summary>
		public int layer { get; set; }

		/// <summary>
		/// Any string is stored as the tag here, while Unity's GameObject throws when the tag is
		/// not defined in the project.
		/// </summary>
		public string tag { get; set; } = "Untagged";

		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy
		{
			get
			{
				if (destroyed || !active || isAsset) return false;
				var p = transform.parent;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (destroyed || value == active) return;
			bool before = activeInHierarchy;
			active = value;
			bool after = activeInHierarchy;
			if (!before && after) Player.Activated(this);
			else if (before && !after) Player.Deactivated(this);
		}

		// Used once by Instantiate: the copy was built inactive, now it takes the original's state.
		internal void Activate(bool value = true)
		{
			active = value;
			if (activeInHierarchy) Player.Activated(this);
		}

		internal bool rawActive { get { return active; } set { active = value; } }

		// ---- components ----

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (var rt in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (rt != null && GetComponent(rt) == null) AddComponent(rt);
			}
			var c = AddComponentDormant(componentType);
			if (activeInHierarchy) Player.Awaken(c);
			return c;
		}

		internal Component AddComponentDormant(Type componentType)
		{
			var c = (Component)Activator.CreateInstance(componentType, true);
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type) { return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c)); }

		public Component GetComponent(string type) { return components.FirstOrDefault(c => !c.destroyed && c.GetType().Name == type); }

		public T[] GetComponents<T>() { return components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray(); }

		public Component[] GetComponents(Type type) { return components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray(); }

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

		public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }

		public Component GetComponentInChildren(Type type) { return GetComponentsInChildren(type, false).FirstOrDefault(); }

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
		}

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
		{
			result.Clear();
			result.AddRange(GetComponentsInChildren<T>(includeInactive));
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			var list = new List<Component>();
			Collect(this, type, includeInactive, list);
			return list.ToArray();
		}

		static void Collect(GameObject go, Type type, bool includeInactive, List<Component> list)
		{
			if (go.destroyed || (!includeInactive && !go.activeInHierarchy)) return;
			list.AddRange(go.components.Where(c => !c.destroyed && type.IsInstanceOfType(c)));
			foreach (var child in go.transform.children.ToArray()) Collect(child.gameObject, type, includeInactive, list);
		}

		public T GetComponentInParent<T>() { return GetComponentsInParent<T>(false).FirstOrDefault(); }

		public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }

		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			var list = new List<T>();
			for (var t = transform; t != null; t = t.parent)
			{
				if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
				list.AddRange(t.gameObject.GetComponents<T>());
			}
			return list.ToArray();
		}

		// ---- lookup ----

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				var path = name.TrimStart('/');
				int slash = path.IndexOf('/');
				var rootName = path.Substring(0, slash);
				foreach (var go in All.ToArray())
				{
					if (go.destroyed || go.transform.parent != null || go.name != rootName) continue;
					var t = go.transform.Find(path.Substring(slash + 1));
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			// Unity's GameObject can also search by tag with FindWithTag and
			// FindGameObjectsWithTag; this stub can search by name only.
			return All.FirstOrDefault(go => !go.destroyed && go.name == name && go.activeInHierarchy);
		}

		// ---- messages ----

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }

		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }

		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		/// <summary>
		/// Unity's GameObject also has BroadcastMessage and SendMessageUpwards to reach children
		/// and parents; this stub has neither.
		/// </summary>
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = Messages.Send(this, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		internal override void DestroyNow()
		{
			if (destroyed) return;
			foreach (var child in transform.children.ToArray()) child.gameObject.DestroyNow();
			if (activeInHierarchy) Player.Deactivated(this);
			foreach (var c in components.ToArray()) Player.DestroyedComponent(c, false);
			destroyed = true;
			foreach (var c in components) c.destroyed = true;
			transform.DetachFromParent();
			All.Remove(this);
		}
	}

	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}
