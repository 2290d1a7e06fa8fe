// Stand-in for UnityEngine.Renderer, SpriteRenderer, Material, Sprite and Rect (Unity engine): renderers hold their
// sorting values, bounds, material, sprite, colour and whether they are shown; a sprite holds its texture; nothing is drawn.
namespace UnityEngine
{
	public class Renderer : Component
	{
		public int sortingOrder;
		public string sortingLayerName = "Default";
		public Bounds bounds;
		public bool enabled = true;
		public Material material = new Material();
	}

	public class Material : Object
	{
		public Texture2D mainTexture;
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			return new Sprite { texture = texture };
		}
	}

	public struct Rect
	{
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
	}
}
