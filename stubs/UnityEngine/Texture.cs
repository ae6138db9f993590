// Stand-in for UnityEngine.Texture (Unity engine): base of image assets, with their size in pixels.
namespace UnityEngine
{
	public class Texture : Object
	{
		protected int texWidth;
		protected int texHeight;

		public int width
		{
			get { return texWidth; }
		}

		public int height
		{
			get { return texHeight; }
		}
	}
}
