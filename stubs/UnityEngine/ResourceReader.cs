// Stand-in for Unity's asset loading: reads the files of the Resources folder beside the game
// assembly. The path's last part names a file of any extension:
//   .prefab  a GameObject tree, JSON: {"name":"N","active":true,"layer":0,"tag":"T",
//            "components":[{"type":"TypeName","fields":{...}}],"children":[ ...same shape... ]}
//   .asset   a ScriptableObject, JSON: {"type":"TypeName","fields":{...}}
//   .png .jpg .jpeg .tga .psd  a blank Texture2D;  .wav .mp3 .ogg  a silent AudioClip
//   any other (.bytes, .txt, .json ...)  a TextAsset holding the file's bytes.
// Field values: JSON scalars, arrays (arrays and List<T>), objects (a serializable class or struct,
// filled by the same rule); "@path" another resource; "#Child/Path" an object inside this prefab
// ("#" the root), the member's type picking the GameObject, Transform or component (inside an
// object with a "method" key, the component that has that method). A key sets the field or
// property of that exact name, else the field "m" + Key, else "m" + Key + "Name".
// A prefab is an asset: it stays outside the scene and gets no messages; Instantiate copies it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine
{
	static class ResourceReader
	{
		const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		static readonly string[] ImageExtensions = { ".png", ".jpg", ".jpeg", ".tga", ".psd" };
		static readonly string[] AudioExtensions = { ".wav", ".mp3", ".ogg" };
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

		/// <summary>
		/// One Resources folder beside the game assembly is searched here, whereas Unity gathers
		/// every folder named Resources anywhere in the project's assets.
		/// </summary>
		static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		internal static void Reset() { loaded.Clear(); }

		internal static Object Load(string path, Type type)
		{
			if (string.IsNullOrEmpty(path)) return null;
			foreach (var file in Candidates(path))
			{
				var asset = LoadFile(file);
				if (asset == null) continue;
				if (type.IsInstanceOfType(asset)) return asset;
				if (asset is GameObject go && typeof(Component).IsAssignableFrom(type))
				{
					var c = go.GetComponent(type);
					if (c != null) return c;
				}
			}
			return null;
		}

		// The files whose name without extension is the path's last part (case ignored, as on a
		// device), prefabs and assets first.
		static IEnumerable<string> Candidates(string path)
		{
			var dir = Root;
			var parts = path.Replace('\\', '/').Trim('/').Split('/');
			for (int i = 0; i < parts.Length - 1; i++)
			{
				if (!Directory.Exists(dir)) return Enumerable.Empty<string>();
				var next = Path.Combine(dir, parts[i]);
				if (!Directory.Exists(next))
					next = Directory.GetDirectories(dir).FirstOrDefault(d => string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase));
				if (next == null) return Enumerable.Empty<string>();
				dir = next;
			}
			if (!Directory.Exists(dir)) return Enumerable.Empty<string>();
			var name = parts[parts.Length - 1];
			return Directory.GetFiles(dir)
				.Where(f => !f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)
					&& string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase))
				.OrderBy(f => f.EndsWith(".prefab") ? 0 : f.EndsWith(".asset") ? 1 : 2)
				.ThenBy(f => f, StringComparer.Ordinal);
		}

		static Object LoadFile(string file)
		{
			if (loaded.TryGetValue(file, out var cached)) return cached;
			var ext = Path.GetExtension(file).ToLowerInvariant();
			var name = Path.GetFileNameWithoutExtension(file);
			Object asset;
			try
			{
				// Unity stores prefabs and .asset files in its own serialization format; this stub
				// reads them as JSON and fills members by reflection.
				if (ext == ".prefab") asset = ReadPrefab(file, name);
				else if (ext == ".asset") asset = ReadAsset(file, name);
				else if (ImageExtensions.Contains(ext)) asset = new Texture2D();
				else if (AudioExtensions.Contains(ext)) asset = new AudioClip();
				else asset = new TextAsset(File.ReadAllBytes(file));
			}
			catch (Exception e)
			{
				Debug.LogError("Resources: can't read " + file + ": " + e.Message);
				return null;
			}
			asset.name = name;
			loaded[file] = asset;
			return asset;
		}

		// ---- prefabs and assets ----

		class Pending { public object target; public JsonElement fields; }

		static JsonElement ReadJson(string file)
		{
			using (var doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
				return doc.RootElement.Clone();
		}

		static GameObject ReadPrefab(string file, string name)
		{
			var pending = new List<Pending>();
			var root = BuildObject(ReadJson(file), null, name, pending);
			foreach (var p in pending) ApplyMembers(p.target, p.fields, root, null);
			return root;
		}

		static GameObject BuildObject(JsonElement e, Transform parent, string defaultName, List<Pending> pending)
		{
			var go = GameObject.CreateAsset(e.TryGetProperty("name", out var n) ? n.GetString() : defaultName);
			if (parent != null) go.transform.SetParent(parent, false);
			if (e.TryGetProperty("active", out var active)) go.rawActive = active.GetBoolean();
			if (e.TryGetProperty("layer", out var layer)) go.layer = layer.GetInt32();
			if (e.TryGetProperty("tag", out var tag)) go.tag = tag.GetString();
			if (e.TryGetProperty("components", out var components))
			{
				foreach (var c in components.EnumerateArray())
				{
					var typeName = c.GetProperty("type").GetString();
					var type = FindType(typeName);
					if (type == null || !typeof(Component).IsAssignableFrom(type))
					{
						Debug.LogError("Resources: no component type " + typeName + " (" + go.name + ")");
						continue;
					}
					var comp = type == typeof(Transform) ? go.transform : go.AddComponentDormant(type);
					if (c.TryGetProperty("fields", out var fields)) pending.Add(new Pending { target = comp, fields = fields });
				}
				foreach (var comp in go.components.ToArray())
					foreach (RequireComponent req in comp.GetType().GetCustomAttributes(typeof(RequireComponent), true))
						foreach (var rt in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
							if (rt != null && go.GetComponent(rt) == null) go.AddComponentDormant(rt);
			}
			if (e.TryGetProperty("children", out var children))
				foreach (var child in children.EnumerateArray()) BuildObject(child, go.transform, "GameObject", pending);
			return go;
		}

		static Object ReadAsset(string file, string name)
		{
			var e = ReadJson(file);
			var typeName = e.GetProperty("type").GetString();
			var type = FindType(typeName);
			if (type == null || !typeof(Object).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type))
				throw new InvalidDataException("no asset type " + typeName);
			var asset = (Object)Activator.CreateInstance(type, true);
			asset.name = name;
			if (e.TryGetProperty("fields", out var fields)) ApplyMembers(asset, fields, null, null);
			CallIfPresent(asset, "Awake");
			CallIfPresent(asset, "OnEnable");
			return asset;
		}

		// Unity calls Awake/OnEnable on a ScriptableObject when it is created or loaded.
		internal static void CallIfPresent(Object target, string method)
		{
			var m = target.GetType().GetMethod(method, Members, null, Type.EmptyTypes, null);
			if (m == null || m.DeclaringType == typeof(Object)) return;
			try { m.Invoke(target, null); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
		}

		static Type FindType(string name)
		{
			if (types.TryGetValue(name, out var found)) return found;
			found = Search(name);
			if (found == null)
			{
				// The game assembly may not be loaded yet: load what the loaded assemblies reference.
				foreach (var asm in AppDomain.CurrentDomain.GetAssemblies().ToArray())
					foreach (var r in asm.GetReferencedAssemblies())
						try { AppDomain.CurrentDomain.Load(r); } catch (Exception) { }
				found = Search(name);
			}
			if (found != null) types[name] = found;
			return found;
		}

		static Type Search(string name)
		{
			var assemblies = AppDomain.CurrentDomain.GetAssemblies();
			foreach (var full in new[] { name, "UnityEngine." + name })
				foreach (var asm in assemblies)
				{
					var t = asm.GetType(full);
					if (t != null) return t;
				}
			foreach (var asm in assemblies)
			{
				Type[] all;
				try { all = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { all = e.Types.Where(t => t != null).ToArray(); }
				var t = all.FirstOrDefault(x => x.Name == name && typeof(Object).IsAssignableFrom(x));
				if (t != null) return t;
			}
			return null;
		}

		// ---- members ----

		static void ApplyMembers(object target, JsonElement fields, GameObject root, string methodHint)
		{
			if (fields.TryGetProperty("method", out var m) && m.ValueKind == JsonValueKind.String) methodHint = m.GetString();
			foreach (var p in fields.EnumerateObject())
			{
				var member = FindMember(target.GetType(), p.Name);
				if (member == null)
				{
					Debug.LogError("Resources: " + target.GetType().Name + " has no member for \"" + p.Name + "\"");
					continue;
				}
				var memberType = member is FieldInfo f ? f.FieldType : ((PropertyInfo)member).PropertyType;
				var value = Convert(p.Value, memberType, root, methodHint);
				if (member is FieldInfo field) field.SetValue(target, value);
				else ((PropertyInfo)member).SetValue(target, value);
			}
		}

		static MemberInfo FindMember(Type type, string key)
		{
			var upper = key.Length == 0 ? key : char.ToUpperInvariant(key[0]) + key.Substring(1);
			foreach (var name in new[] { key, "m" + upper, "m" + upper + "Name" })
			{
				for (var t = type; t != null; t = t.BaseType)
				{
					var f = t.GetField(name, Members | BindingFlags.DeclaredOnly);
					if (f != null && !f.IsInitOnly && !f.IsLiteral) return f;
					var p = t.GetProperty(name, Members | BindingFlags.DeclaredOnly);
					if (p != null && p.GetIndexParameters().Length == 0 && p.GetSetMethod(true) != null) return p;
				}
			}
			return null;
		}

		static object Convert(JsonElement v, Type t, GameObject root, string methodHint)
		{
			switch (v.ValueKind)
			{
				case JsonValueKind.Null:
					return t.IsValueType ? Activator.CreateInstance(t) : null;
				case JsonValueKind.True:
				case JsonValueKind.False:
					return v.GetBoolean();
				case JsonValueKind.Number:
					if (t.IsEnum) return Enum.ToObject(t, v.GetInt64());
					return System.Convert.ChangeType(v.GetDouble(), t, CultureInfo.InvariantCulture);
				case JsonValueKind.String:
					return FromString(v.GetString(), t, root, methodHint);
				case JsonValueKind.Array:
					return FromArray(v, t, root, methodHint);
				default:
					var instance = NewInstance(t);
					ApplyMembers(instance, v, root, methodHint);
					return instance;
			}
		}

		static object FromString(string s, Type t, GameObject root, string methodHint)
		{
			if (t == typeof(string) || t == typeof(object)) return s;
			if (t.IsEnum) return Enum.Parse(t, s, true);
			if (!typeof(Object).IsAssignableFrom(t)) return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
			if (s.StartsWith("@")) return Load(s.Substring(1), t);
			if (s.StartsWith("#")) return Local(root, s.Substring(1), t, methodHint);
			throw new InvalidDataException("\"" + s + "\" is neither \"@path\" nor \"#path\"");
		}

		static object Local(GameObject root, string path, Type t, string methodHint)
		{
			if (root == null) throw new InvalidDataException("\"#" + path + "\" outside a prefab");
			var tr = path.Length == 0 ? root.transform : root.transform.Find(path);
			if (tr == null) throw new InvalidDataException("no \"#" + path + "\" in " + root.name);
			if (t.IsInstanceOfType(tr.gameObject)) return tr.gameObject;
			var all = tr.gameObject.GetComponents(t);
			if (methodHint != null)
			{
				var withMethod = all.FirstOrDefault(c => Messages.Find(c.GetType(), methodHint, null) != null);
				if (withMethod != null) return withMethod;
			}
			return all.FirstOrDefault();
		}

		static object FromArray(JsonElement v, Type t, GameObject root, string methodHint)
		{
			var items = v.EnumerateArray().ToList();
			if (t.IsArray)
			{
				var elementType = t.GetElementType();
				var array = Array.CreateInstance(elementType, items.Count);
				for (int i = 0; i < items.Count; i++) array.SetValue(Convert(items[i], elementType, root, methodHint), i);
				return array;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var elementType = t.GetGenericArguments()[0];
				var list = (IList)Activator.CreateInstance(t);
				foreach (var item in items) list.Add(Convert(item, elementType, root, methodHint));
				return list;
			}
			throw new InvalidDataException("a JSON array for a " + t.Name);
		}

		static object NewInstance(Type t)
		{
			if (t.IsValueType) return Activator.CreateInstance(t);
			return t.GetConstructor(Members, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true)
				: RuntimeHelpers.GetUninitializedObject(t);
		}
	}
}
