// Stand-in for UnityEngine.Renderer, MeshRenderer, SpriteRenderer, Material and Sprite: they keep their state (enabled, colour, sprite, order); nothing is drawn.
namespace UnityEngine
{
	public class Renderer : Component
	{
		Material _material;
		int _materialOwner;
		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }
		// As in Unity, each renderer gets its own copy of a material it shares (e.g. with the object it was cloned from).
		public Material material
		{
			get
			{
				if (_material == null) _material = new Material();
				else if (_materialOwner != GetInstanceID()) _material = new Material(_material);
				_materialOwner = GetInstanceID();
				return _material;
			}
			set { _material = value; _materialOwner = GetInstanceID(); }
		}
		public Bounds bounds { get { return new Bounds(transform.position, Size()); } }
		internal virtual Vector3 Size() { return Vector3.zero; }
	}

	public class MeshRenderer : Renderer { }

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		internal override Vector3 Size()
		{
			if (sprite == null) return Vector3.zero;
			Vector3 s = transform.lossyScale;
			return new Vector3(sprite.rect.width / sprite.pixelsPerUnit * s.x, sprite.rect.height / sprite.pixelsPerUnit * s.y, 0);
		}
	}

	public class Material : Object
	{
		public Material() { }
		public Material(Material source)
		{
			name = source.name;
			color = source.color;
		}
		public Color color { get; set; } = Color.white;
	}

	public class Sprite : Object
	{
		// A sprite loaded from Resources is blank art: a blank texture.
		Sprite() : this(new Texture2D(), new Rect(0, 0, 2, 2), 100) { }
		Sprite(Texture2D texture, Rect rect, float pixelsPerUnit)
		{
			this.texture = texture;
			this.rect = rect;
			this.pixelsPerUnit = pixelsPerUnit;
		}
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Rect textureRect { get { return rect; } }
		public float pixelsPerUnit { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100); }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			return new Sprite(texture, rect, pixelsPerUnit) { name = texture != null ? texture.name : "" };
		}
	}
}
