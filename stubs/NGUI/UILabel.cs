// Stand-in for UILabel (NGUI): a widget that shows a line of text.
public class UILabel : UIWidget
{
	public string text = "";
}
