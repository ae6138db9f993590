// Stand-in for tk2dClippedSprite (2D Toolkit): a sprite drawn only inside a clip rectangle given in
// fractions of the sprite (0,0 bottom-left to 1,1 top-right).
using UnityEngine;

public class tk2dClippedSprite : tk2dBaseSprite
{
	[SerializeField] Vector2 _clipBottomLeft = new Vector2(0f, 0f);
	[SerializeField] Vector2 _clipTopRight = new Vector2(1f, 1f);

	public Rect ClipRect
	{
		get { return new Rect(_clipBottomLeft.x, _clipBottomLeft.y, _clipTopRight.x - _clipBottomLeft.x, _clipTopRight.y - _clipBottomLeft.y); }
		set
		{
			_clipBottomLeft = new Vector2(value.x, value.y);
			_clipTopRight = new Vector2(value.x + value.width, value.y + value.height);
		}
	}
}
