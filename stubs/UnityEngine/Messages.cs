// Stand-in for Unity's message dispatch: finds a MonoBehaviour's method by name (public or
// not, declared on its class or a base class) and calls it; an exception is logged, as in Unity.
// A sent message whose method returns an IEnumerator runs as a coroutine, as in Unity.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	static class Messages
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<(Type, string, Type), MethodInfo> cache = new Dictionary<(Type, string, Type), MethodInfo>();

		internal static MethodInfo Find(Type type, string name, object value)
		{
			var key = (type, name, value?.GetType());
			if (cache.TryGetValue(key, out var found)) return found;
			for (var t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
			{
				var candidates = t.GetMethods(Flags).Where(m => m.Name == name && m.GetParameters().Length <= 1).ToList();
				found = candidates.FirstOrDefault(m => m.GetParameters().Length == 1 && Fits(m.GetParameters()[0].ParameterType, value))
					?? candidates.FirstOrDefault(m => m.GetParameters().Length == 0);
			}
			cache[key] = found;
			return found;
		}

		static bool Fits(Type parameter, object value)
		{
			if (value == null) return !parameter.IsValueType;
			return parameter.IsInstanceOfType(value);
		}

		// Calls the message on one component; returns what the method returned.
		internal static object Call(Component target, string name, object value = null)
		{
			var m = Find(target.GetType(), name, value);
			if (m == null) return null;
			try
			{
				return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { value });
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
		}

		// Calls the message on every MonoBehaviour of the object; true if one had it.
		internal static bool Send(GameObject go, string name, object value)
		{
			if (go.destroyed || !go.activeInHierarchy) return false;
			bool received = false;
			foreach (var c in go.components.ToArray())
			{
				if (!(c is MonoBehaviour) || c.destroyed || Find(c.GetType(), name, value) == null) continue;
				received = true;
				if (Call(c, name, value) is System.Collections.IEnumerator routine) ((MonoBehaviour)c).StartCoroutine(routine);
			}
			return received;
		}
	}
}
