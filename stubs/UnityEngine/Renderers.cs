// Stand-in for Unity's rendering components and assets (Unity engine): Renderer, SpriteRenderer, Camera, Animation,
// Sprite, Texture, Texture2D, Material. They hold values only; nothing is drawn.
namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		public int sortingOrder;
		public string sortingLayerName = "Default";
		public Bounds bounds;
		Material m_Material;
		public Material material { get { return m_Material ?? (m_Material = new Material()); } set { m_Material = value; } }
	}

	public sealed class SpriteRenderer : Renderer
	{
		public Color color = Color.white;
		public Sprite sprite;
	}

	public sealed class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public static Camera main { get { return FindObjectOfType<Camera>(); } }
		// Orthographic camera of the stand-in: 100 pixels per world unit, centred on the screen.
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float scale = orthographicSize * 2f / Screen.height;
			Vector3 pos = transform.position;
			return new Vector3(pos.x + (p.x - Screen.width / 2f) * scale, pos.y + (p.y - Screen.height / 2f) * scale, p.z);
		}
	}

	public sealed class Animation : Behaviour
	{
		public bool isPlaying { get; private set; }
		public bool Play() { isPlaying = true; return true; }
	}

	public class Texture : Object
	{
		internal int m_Width, m_Height;
		public int width { get { return m_Width; } }
		public int height { get { return m_Height; } }
	}

	public sealed class Texture2D : Texture
	{
		Color[] pixels;
		public Texture2D(int width, int height)
		{
			m_Width = width;
			m_Height = height;
			pixels = new Color[width * height];
		}
		public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color; }
		public void Apply() { }
		// Reads the size from PNG or JPEG data; the pixels stay blank (nothing is drawn).
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 24) return false;
			if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
				return Resize(data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19], data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23]);
			if (data[0] != 0xFF || data[1] != 0xD8) return false;
			for (int i = 2; i + 8 < data.Length; )
			{
				if (data[i] != 0xFF) return false;
				byte marker = data[i + 1];
				if (marker >= 0xC0 && marker <= 0xC3) return Resize(data[i + 7] << 8 | data[i + 8], data[i + 5] << 8 | data[i + 6]);
				i += 2 + (data[i + 2] << 8 | data[i + 3]);
			}
			return false;
		}
		bool Resize(int w, int h)
		{
			m_Width = w;
			m_Height = h;
			pixels = new Color[w * h];
			return true;
		}
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit };
		}
	}

	public sealed class Material : Object
	{
		public Material() { }
		public Texture mainTexture { get; set; }
	}
}
