// Stand-in for UnityEngine.Sprite (Unity engine): an area of a texture with a pivot and a size in world units.
namespace UnityEngine
{
	public sealed class Sprite : Object
	{
		Texture2D m_Texture;
		Rect m_Rect;
		Vector2 m_Pivot;
		float m_PixelsPerUnit;

		/// <summary>pivot is relative to the rect (0..1, 0.5 the middle); pixelsPerUnit turns pixels into world units.</summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
		{
			if (texture == null || pixelsPerUnit <= 0f)
			{
				Debug.LogError("Sprite.Create needs a texture and a positive pixelsPerUnit");
				return null;
			}
			return new Sprite
			{
				m_Texture = texture,
				m_Rect = rect,
				m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
				m_PixelsPerUnit = pixelsPerUnit
			};
		}

		public Texture2D texture
		{
			get { return m_Texture; }
		}

		public Rect rect
		{
			get { return m_Rect; }
		}

		/// <summary>Sprites are not packed, so the area in the texture is the rect itself.</summary>
		public Rect textureRect
		{
			get { return m_Rect; }
		}

		/// <summary>In pixels from the rect's bottom-left corner.</summary>
		public Vector2 pivot
		{
			get { return m_Pivot; }
		}

		public float pixelsPerUnit
		{
			get { return m_PixelsPerUnit; }
		}

		/// <summary>World-space box around the pivot: size is rect / pixelsPerUnit, centre offset by the pivot.</summary>
		public Bounds bounds
		{
			get
			{
				float w = m_Rect.width / m_PixelsPerUnit, h = m_Rect.height / m_PixelsPerUnit;
				return new Bounds(new Vector3(w / 2f - m_Pivot.x / m_PixelsPerUnit, h / 2f - m_Pivot.y / m_PixelsPerUnit, 0f), new Vector3(w, h, 0f));
			}
		}
	}
}
