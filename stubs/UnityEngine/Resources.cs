// Stand-in for Unity's Resources, TextAsset and ScriptableObject. Resources.Load reads the folder
// Resources/ beside the game assembly (ResourceReader.cs has the file formats); a missing path
// gives null.
using System;
using System.Text;

namespace UnityEngine
{
	public static class Resources
	{
		public static Object Load(string path) { return ResourceReader.Load(path, typeof(Object)); }

		public static T Load<T>(string path) where T : Object { return ResourceReader.Load(path, typeof(T)) as T; }

		public static Object Load(string path, Type systemTypeInstance) { return ResourceReader.Load(path, systemTypeInstance); }

		// Loaded assets stay loaded (memory is no concern here), so a later Load gives the same object.
		public static AsyncOperation UnloadUnusedAssets() { return AsyncOperation.Done(); }
	}

	// A file's contents; text is read as UTF-8.
	public class TextAsset : Object
	{
		[SerializeField] byte[] m_Bytes = new byte[0];

		TextAsset() { }

		public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }

		internal TextAsset(byte[] bytes) { m_Bytes = bytes; }

		public byte[] bytes { get { return m_Bytes; } }

		public string text
		{
			get
			{
				var b = m_Bytes;
				int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, skip, b.Length - skip);
			}
		}

		public override string ToString() { return text; }
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			ResourceReader.CallIfPresent(so, "Awake");
			ResourceReader.CallIfPresent(so, "OnEnable");
			return so;
		}
	}
}
