// Stand-in for Unity's rendering types: renderers, materials, textures, cameras, lights, gizmos
// and colliders. Nothing is drawn or hit-tested; each is a plain holder of what the game sets
// and reads.
using System;

namespace UnityEngine
{
	public class Renderer : Component
	{
		[SerializeField] bool m_Enabled = true;
		[SerializeField] Material m_Material;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

		public Material sharedMaterial { get { return m_Material; } set { m_Material = value; } }

		// Unity gives each renderer its own copy of the shared material on first use.
		public Material material
		{
			get
			{
				if (m_Material == null) m_Material = new Material();
				else if (!m_Material.isInstance) m_Material = new Material(m_Material);
				return m_Material;
			}
			set { m_Material = value; }
		}

		// There is no mesh: the box is an empty one at the object's position.
		public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer { }

	public class TrailRenderer : Renderer { }

	public class Material : Object
	{
		internal bool isInstance;

		public Color color = Color.white;
		public Texture mainTexture;
		public Vector2 mainTextureOffset;
		public int renderQueue = 2000;

		internal Material() { }

		public Material(Material source)
		{
			name = source.name;
			color = source.color;
			mainTexture = source.mainTexture;
			mainTextureOffset = source.mainTextureOffset;
			renderQueue = source.renderQueue;
			isInstance = true;
		}
	}

	public class Texture : Object
	{
		[SerializeField] int m_Width;
		[SerializeField] int m_Height;

		public virtual int width { get { return m_Width; } set { m_Width = value; } }
		public virtual int height { get { return m_Height; } set { m_Height = value; } }
	}

	public enum TextureFormat { ARGB32 = 5, RGBA32 = 4 }

	// A texture with a size and no pixels.
	public class Texture2D : Texture
	{
		internal Texture2D() { }

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			this.width = width;
			this.height = height;
		}

		public void ReadPixels(Rect source, int destX, int destY) { }

		public void Apply() { }
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public RenderTexture targetTexture;

		public void Render() { }
	}

	public class Light : Behaviour
	{
		public Color color = Color.white;
	}

	public static class RenderSettings
	{
		public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;

		public static void DrawLine(Vector3 from, Vector3 to) { }
	}

	public class Collider : Component
	{
		[SerializeField] bool m_Enabled = true;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}
}
