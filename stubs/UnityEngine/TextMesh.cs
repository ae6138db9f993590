// Stand-in for UnityEngine.TextMesh (Unity engine): a 3D text's string and style settings (not drawn).
namespace UnityEngine
{
	public sealed class TextMesh : Component
	{
		[SerializeField] string m_Text = string.Empty;
		[SerializeField] Font m_Font;
		[SerializeField] int m_FontSize;
		[SerializeField] FontStyle m_FontStyle;
		[SerializeField] float m_CharacterSize = 1f;
		[SerializeField] Color m_Color = Color.white;

		public string text
		{
			get { return m_Text; }
			set { m_Text = value ?? string.Empty; }
		}

		public Font font
		{
			get { return m_Font; }
			set { m_Font = value; }
		}

		/// <summary>0 means the font's own size.</summary>
		public int fontSize
		{
			get { return m_FontSize; }
			set { m_FontSize = value; }
		}

		public FontStyle fontStyle
		{
			get { return m_FontStyle; }
			set { m_FontStyle = value; }
		}

		public float characterSize
		{
			get { return m_CharacterSize; }
			set { m_CharacterSize = value; }
		}

		public Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}
	}
}
