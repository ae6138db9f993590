// Stand-in for UnityEngine.Font (Unity engine): a font asset, known by its name (glyphs are not drawn).
namespace UnityEngine
{
	public sealed class Font : Object
	{
		public Font()
		{
		}

		public Font(string name)
		{
			this.name = name;
		}
	}
}
