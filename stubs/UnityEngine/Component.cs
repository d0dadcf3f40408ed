// Stand-in for Unity's Component, Behaviour and MonoBehaviour: component access, enabled,
// coroutines, Invoke and messages. The player loop (Player.cs) drives them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject ownerGameObject;
		internal bool awoken;

		public GameObject gameObject { get { return ownerGameObject; } internal set { ownerGameObject = value; } }

		public Transform transform { get { return gameObject.transform; } }

		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		/// <summary>
		/// Unlike Unity's Component and GameObject, this stub has no CompareTag, so a tag can only
		/// be read and compared as a plain string.
		/// </summary>
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
		public Component GetComponent(string type) { return gameObject.GetComponent(type); }
		public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
		public Component[] GetComponents(Type type) { return gameObject.GetComponents(type); }
		public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return gameObject.GetComponentInChildren<T>(includeInactive); }
		public Component GetComponentInChildren(Type type) { return gameObject.GetComponentInChildren(type); }
		public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { gameObject.GetComponentsInChildren(includeInactive, result); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return gameObject.GetComponentsInChildren(type, includeInactive); }
		public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
		public T[] GetComponentsInParent<T>() { return gameObject.GetComponentsInParent<T>(); }
		public T[] GetComponentsInParent<T>(bool includeInactive) { return gameObject.GetComponentsInParent<T>(includeInactive); }

		public void SendMessage(string methodName) { gameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { gameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { gameObject.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { gameObject.SendMessage(methodName, value, options); }

		internal override void DestroyNow()
		{
			if (destroyed) return;
			if (this is Transform) { gameObject.DestroyNow(); return; }
			Player.DestroyedComponent(this, true);
			destroyed = true;
			gameObject.components.Remove(this);
		}
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;

		/// <summary>
		/// This stub has no isActiveAndEnabled, which Unity's Behaviour offers; the same test here
		/// is enabled together with gameObject.activeInHierarchy.
		/// </summary>
		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value) return;
				isEnabled = value;
				if (destroyed || !awoken || !gameObject.activeInHierarchy) return;
				if (value) Player.Enabled(this); else Player.Disabled(this);
			}
		}

		internal bool rawEnabled { get { return isEnabled; } set { isEnabled = value; } }
	}

	public class MonoBehaviour : Behaviour
	{
		// ---- coroutines ----

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) throw new ArgumentNullException(nameof(routine));
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return new Coroutine(this, routine) { done = true };
			}
			var co = new Coroutine(this, routine);
			Player.StartCoroutine(co);
			return co;
		}

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value)
		{
			var m = Messages.Find(GetType(), methodName, value);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
			var co = StartCoroutine(routine);
			co.methodName = methodName;
			return co;
		}

		public void StopCoroutine(Coroutine routine) { if (routine != null) Player.StopCoroutine(routine); }

		public void StopCoroutine(IEnumerator routine) { Player.StopCoroutine(this, routine); }

		public void StopCoroutine(string methodName) { Player.StopCoroutine(this, methodName); }

		public void StopAllCoroutines() { Player.StopAll(this); }

		// ---- invoke ----

		public void Invoke(string methodName, float time) { Player.AddInvoke(this, methodName, time); }
	}
}
