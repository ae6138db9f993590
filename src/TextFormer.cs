using UnityEngine;

/// <summary>
/// Puts scene text and sprites onto whole pixels after a level has loaded, so the pixel-perfect
/// cameras draw them sharp on phone screens.
/// </summary>
public static class TextFormer
{
	/// <summary>
	/// Rounds the positions of every text mesh (texts) and every tk2d sprite (sprites) of the
	/// scene. Depth is kept, since it carries the draw order.
	/// </summary>
	public static void CorrectSceneLayer(bool texts, bool sprites)
	{
		if (texts)
		{
			foreach (var textMesh in Object.FindObjectsOfType<TextMesh>())
			{
				textMesh.transform.position = textMesh.transform.position.Round();
			}
			foreach (var textMesh in Object.FindObjectsOfType<tk2dTextMesh>())
			{
				textMesh.transform.position = textMesh.transform.position.Round();
			}
		}
		if (sprites)
		{
			foreach (var sprite in Object.FindObjectsOfType<tk2dBaseSprite>())
			{
				sprite.transform.position = sprite.transform.position.Round();
			}
		}
	}
}
