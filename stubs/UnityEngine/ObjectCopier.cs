// Stand-in for Unity's serialized copy, used by Instantiate: a GameObject tree is rebuilt with
// the same components, and each component's serialized fields (public or [SerializeField], not
// [NonSerialized], no delegates) are copied. References to objects inside the tree point at the
// copies; references outside it (assets, other objects) are kept.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	static class ObjectCopier
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
		{
			var pairs = new List<(Component, Component)>();
			var root = Build(source, map, pairs);
			foreach (var (from, to) in pairs) CopyFields(from, to, map);
			return root;
		}

		static GameObject Build(GameObject source, Dictionary<object, object> map, List<(Component, Component)> pairs)
		{
			var copy = GameObject.CreateDormant(source.name);
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.layer = source.layer;
			copy.tag = source.tag;
			var st = source.transform;
			copy.transform.localPosition = st.localPosition;
			copy.transform.localRotation = st.localRotation;
			copy.transform.localScale = st.localScale;
			foreach (var c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				var cc = copy.AddComponentDormant(c.GetType());
				if (c is Behaviour b) ((Behaviour)cc).rawEnabled = b.rawEnabled;
				map[c] = cc;
				pairs.Add((c, cc));
			}
			foreach (var child in st.children)
			{
				if (child.destroyed) continue;
				var cc = Build(child.gameObject, map, pairs);
				cc.transform.SetParent(copy.transform, false);
				cc.rawActive = child.gameObject.rawActive;
			}
			copy.rawActive = false;
			return copy;
		}

		static bool IsEngineBase(Type t)
		{
			return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
				|| t == typeof(Transform) || t == typeof(GameObject) || t == typeof(object);
		}

		internal static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			for (var t = from.GetType(); t != null && !IsEngineBase(t); t = t.BaseType)
			{
				foreach (var f in t.GetFields(Flags))
				{
					if (!IsSerialized(f)) continue;
					if (TryCopy(f.GetValue(from), f.FieldType, map, out var value)) f.SetValue(to, value);
				}
			}
		}

		internal static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
			if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
		}

		static bool TryCopy(object value, Type declared, Dictionary<object, object> map, out object result)
		{
			result = value;
			// A null field stays null in the copy, whereas Unity's serializer gives a null field
			// of a serializable class of the game a new empty instance.
			if (value == null || value is string || declared.IsPrimitive || declared.IsEnum) return true;
			if (value is Object o)
			{
				if (map.TryGetValue(o, out var mapped)) result = mapped;
				return true;
			}
			var type = value.GetType();
			if (type.IsValueType) return true;
			// A plain object already copied maps to the same copy, so two fields that share one
			// object still share one copy and cycles survive; Unity serializes such objects by
			// value and gives each field its own copy.
			if (map.TryGetValue(value, out var done)) { result = done; return true; }
			if (value is Array array)
			{
				var elementType = type.GetElementType();
				var copy = Array.CreateInstance(elementType, array.Length);
				map[value] = copy;
				for (int i = 0; i < array.Length; i++)
					if (TryCopy(array.GetValue(i), elementType, map, out var e)) copy.SetValue(e, i);
				result = copy;
				return true;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var elementType = type.GetGenericArguments()[0];
				var copy = (IList)Activator.CreateInstance(type);
				map[value] = copy;
				foreach (var item in (IList)value)
					copy.Add(TryCopy(item, elementType, map, out var e) ? e : null);
				result = copy;
				return true;
			}
			if (type.IsSerializable && !(value is IDictionary))
			{
				var copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
					? Activator.CreateInstance(type, true)
					: RuntimeHelpers.GetUninitializedObject(type);
				map[value] = copy;
				for (var t = type; t != null && t != typeof(object); t = t.BaseType)
					foreach (var f in t.GetFields(Flags))
						if (IsSerialized(f) && TryCopy(f.GetValue(value), f.FieldType, map, out var e)) f.SetValue(copy, e);
				result = copy;
				return true;
			}
			return false;
		}
	}
}
