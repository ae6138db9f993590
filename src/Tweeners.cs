using UnityEngine;

/// <summary>
/// LeanTween tweens of NGUI widget properties.
/// </summary>
public static class Tweeners
{
	/// <summary>
	/// Resizes the sprite from its current size to size (pixels) over time seconds. The tween runs
	/// on the sprite's object, so LeanTween.cancel of that object stops it.
	/// </summary>
	public static LTDescr TweenUISpriteSize(UISprite sprite, Vector2 size, float time)
	{
		float startWidth = sprite.width;
		float startHeight = sprite.height;
		return LeanTween.value(sprite.gameObject, (float progress) =>
		{
			if (sprite != null)
			{
				sprite.SetDimensions(Mathf.RoundToInt(Mathf.Lerp(startWidth, size.x, progress)),
					Mathf.RoundToInt(Mathf.Lerp(startHeight, size.y, progress)));
			}
		}, 0f, 1f, time);
	}
}
