// Stand-in for UIProgressBar (NGUI): a 0..1 value shown as the filled part of its foreground widget.
using UnityEngine;

public class UIProgressBar : UIWidgetContainer
{
	public UIWidget foregroundWidget;
	[SerializeField] float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set
		{
			mValue = Mathf.Clamp(value, 0f, 1f);
			ForceUpdate();
		}
	}

	public void ForceUpdate()
	{
		UIBasicSprite fill = foregroundWidget as UIBasicSprite;
		if (fill != null) fill.fillAmount = mValue;
	}

	void Start()
	{
		ForceUpdate();
	}
}
