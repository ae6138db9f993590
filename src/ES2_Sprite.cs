/*
 * Writes a Sprite as texture, rect, a normalized pivot taken from its bounds, pixels per unit and
 * name; Read passes them to Sprite.Create in that order.
 */
using UnityEngine;
using System.ComponentModel;

[EditorBrowsable(EditorBrowsableState.Never)]
public sealed class ES2_Sprite : ES2Type
{
	public ES2_Sprite() : base(typeof(Sprite)){key = 31;}
	
	public override void Write(object data, ES2Writer writer)
	{
		Sprite data_Sprite = (Sprite)data;
		
		writer.Write(data_Sprite.texture);
		writer.Write(data_Sprite.rect);
		// Centered bounds give 0.5: center 0 gives -0/extent/2 + 0.5.
		float pivotX = -data_Sprite.bounds.center.x / data_Sprite.bounds.extents.x / 2f + 0.5f;
		float pivotY = -data_Sprite.bounds.center.y / data_Sprite.bounds.extents.y / 2f + 0.5f;
		writer.Write(new Vector2(pivotX, pivotY));
		writer.Write(data_Sprite.textureRect.width / data_Sprite.bounds.size.x);
		writer.Write(data_Sprite.name);
	}
	
	public override object Read(ES2Reader reader)
	{
		// C# evaluates these arguments left to right, matching the write order.
		Sprite sprite = Sprite.Create(reader.Read<Texture2D>(), reader.Read<Rect>(), reader.Read<Vector2>(), reader.Read<float>());
		sprite.name = reader.Read<string>();
		return sprite;
	}
}
