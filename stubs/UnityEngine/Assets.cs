// Stand-in for the engine's asset types: blank placeholders named after their path.
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		/// <summary>
		/// Only constructs the object; Unity's CreateInstance also calls Awake and OnEnable on the
		/// new instance.
		/// </summary>
		public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
	}

	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7 }

	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }

	public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

	public class Texture : Object
	{
		internal int m_Width = 2;
		internal int m_Height = 2;

		public virtual int width { get { return m_Width; } set { m_Width = value; } }
		public virtual int height { get { return m_Height; } set { m_Height = value; } }
		public FilterMode filterMode { get; set; }
		public TextureWrapMode wrapMode { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { m_Width = width; m_Height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { this.format = format; }

		public TextureFormat format { get; private set; } = TextureFormat.RGBA32;

		/// <summary>
		/// Reads only the image size from its header and decodes no pixels, whereas Unity decodes
		/// the image into the texture.
		/// </summary>
		public bool LoadImage(byte[] data) { return ImageSize.Read(data, out m_Width, out m_Height); }
		public bool LoadImage(byte[] data, bool markNonReadable) { return LoadImage(data); }
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		/// <summary>
		/// SetPixel keeps nothing and GetPixel always gives clear here, unlike Unity, which stores
		/// and returns the texture's pixels.
		/// </summary>
		public void SetPixel(int x, int y, Color color) { }
		public Color GetPixel(int x, int y) { return Color.clear; }
		public byte[] EncodeToPNG() { return new byte[0]; }
		public bool Resize(int width, int height) { m_Width = width; m_Height = height; return true; }
	}

	// Reads the size of a PNG or JPEG image from its header.
	internal static class ImageSize
	{
		internal static bool Read(byte[] data, out int width, out int height)
		{
			width = height = 8;
			if (data == null || data.Length < 24) return false;
			if (data[0] == 0x89 && data[1] == 0x50 && data[2] == 0x4E && data[3] == 0x47)
			{
				width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
				height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
				return true;
			}
			if (data[0] == 0xFF && data[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < data.Length)
				{
					if (data[i] != 0xFF) { i++; continue; }
					byte marker = data[i + 1];
					int len = (data[i + 2] << 8) | data[i + 3];
					if (marker >= 0xC0 && marker <= 0xC3)
					{
						height = (data[i + 5] << 8) | data[i + 6];
						width = (data[i + 7] << 8) | data[i + 8];
						return true;
					}
					i += 2 + len;
				}
			}
			return false;
		}
	}

	public sealed class Sprite : Object
	{
		Texture2D m_Texture;
		Rect m_Rect;
		Vector2 m_Pivot;

		public Sprite() { m_Texture = new Texture2D(2, 2); m_Rect = new Rect(0f, 0f, 2f, 2f); m_Pivot = new Vector2(1f, 1f); }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			Sprite s = new Sprite();
			s.m_Texture = texture;
			s.m_Rect = rect;
			s.m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
			s.pixelsPerUnit = pixelsPerUnit;
			s.name = texture != null ? texture.name : "";
			return s;
		}

		public Texture2D texture { get { return m_Texture; } }
		public Rect rect { get { return m_Rect; } }
		public Rect textureRect { get { return m_Rect; } }
		public Vector2 pivot { get { return m_Pivot; } }
		public float pixelsPerUnit { get; private set; } = 100f;
		/// <summary>
		/// The bounds are centred on zero whatever the pivot, while Unity offsets the bounds centre
		/// by the sprite's pivot.
		/// </summary>
		public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(m_Rect.width / pixelsPerUnit, m_Rect.height / pixelsPerUnit, 0f)); } }
	}

	public sealed class AudioClip : Object
	{
		public float length { get; internal set; } = 1f;
		public int samples { get { return (int)(length * frequency); } }
		/// <summary>
		/// Frequency and channels are fixed values here; Unity reports the clip's own sample rate
		/// and channel count.
		/// </summary>
		public int frequency { get { return 44100; } }
		public int channels { get { return 2; } }
	}

	public class Material : Object
	{
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; color = source.color; mainTexture = source.mainTexture; }

		public Shader shader { get; set; }
		public Color color { get; set; } = Color.white;
		public Texture mainTexture { get; set; }
		public int renderQueue { get; set; }

		readonly System.Collections.Generic.Dictionary<string, object> m_Properties = new System.Collections.Generic.Dictionary<string, object>();

		public void SetFloat(string name, float value) { m_Properties[name] = value; }
		public float GetFloat(string name) { object v; return m_Properties.TryGetValue(name, out v) && v is float ? (float)v : 0f; }
		public void SetColor(string name, Color value) { m_Properties[name] = value; }
		public Color GetColor(string name) { object v; return m_Properties.TryGetValue(name, out v) && v is Color ? (Color)v : Color.clear; }
		public void SetTextureOffset(string name, Vector2 offset) { m_Properties[name + "_ST"] = offset; }
		public Vector2 GetTextureOffset(string name) { object v; return m_Properties.TryGetValue(name + "_ST", out v) && v is Vector2 ? (Vector2)v : Vector2.zero; }
		public bool HasProperty(string name) { return m_Properties.ContainsKey(name); }
	}

	public sealed class Shader : Object
	{
		/// <summary>
		/// Any name gives a new Shader here, where Unity returns null for a shader it cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
		public static int PropertyToID(string name) { return name.GetHashCode(); }
	}

	public sealed class Font : Object
	{
		public Font() { }
		public Font(string name) { this.name = name; }
	}

	public class TextAsset : Object
	{
		internal string m_Text = "";
		internal byte[] m_Bytes;

		public TextAsset() { }
		public TextAsset(string text) { m_Text = text ?? ""; }

		public string text { get { return m_Text; } }
		public byte[] bytes { get { return m_Bytes ?? System.Text.Encoding.UTF8.GetBytes(m_Text); } }

		public override string ToString() { return m_Text; }
	}

	public class RuntimeAnimatorController : Object
	{
		public AnimationClip[] animationClips { get; internal set; } = new AnimationClip[0];
	}

	public sealed class Mesh : Object
	{
		public Bounds bounds { get; set; }
		public Vector3[] vertices { get; set; } = new Vector3[0];
	}
}
