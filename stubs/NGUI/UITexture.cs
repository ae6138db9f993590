// Stand-in for UITexture (NGUI): a widget that draws a whole texture.
using UnityEngine;

public class UITexture : UIBasicSprite
{
	public Texture mainTexture;

	/// <summary>Takes the texture's own pixel size, then snaps to whole pixels.</summary>
	public override void MakePixelPerfect()
	{
		if (mainTexture != null)
		{
			width = mainTexture.width;
			height = mainTexture.height;
		}
		base.MakePixelPerfect();
	}
}
