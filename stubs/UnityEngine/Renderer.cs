// Stand-in for the engine's renderers: state only, no device.
namespace UnityEngine
{
	public class Renderer : Component
	{
		Material m_Material;
		Material[] m_Materials;

		public bool enabled { get; set; } = true;
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public int sortingLayerID { get; set; }
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }

		public Material material
		{
			get { if (m_Material == null) m_Material = new Material((Shader)null); return m_Material; }
			set { m_Material = value; }
		}

		/// <summary>
		/// Same object as material in this stub; in Unity, reading material gives the renderer its
		/// own copy, apart from sharedMaterial.
		/// </summary>
		public Material sharedMaterial { get { return material; } set { material = value; } }

		public Material[] materials
		{
			get { return m_Materials ?? new[] { material }; }
			set { m_Materials = value; }
		}

		public Material[] sharedMaterials { get { return materials; } set { materials = value; } }
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public bool flipX { get; set; }
		public bool flipY { get; set; }
	}

	public class TrailRenderer : Renderer
	{
		public float time { get; set; } = 5f;
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
		public bool autodestruct { get; set; }
		public void Clear() { }
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }
	}

	public class MeshFilter : Component
	{
		public Mesh mesh { get; set; }
		public Mesh sharedMesh { get; set; }
	}

	public class LineRenderer : Renderer
	{
		public int positionCount { get; set; }
		public void SetPosition(int index, Vector3 position) { }
	}
}
