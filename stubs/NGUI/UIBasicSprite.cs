// Stand-in for UIBasicSprite (NGUI): base of image widgets; fillAmount is the drawn fraction of a filled image.
public abstract class UIBasicSprite : UIWidget
{
	public float fillAmount = 1f;
}
