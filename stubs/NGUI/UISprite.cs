// Stand-in for UISprite (NGUI): a widget that draws one named sprite of an atlas.
public class UISprite : UIBasicSprite
{
	public string spriteName;
}
