/*
 * One row of a saved-layout list: Init fills the labels, clears the highlight and shows the row,
 * and a click passes the row's id to the owning LoadLayoutView.
 */
using System;
using UnityEngine;

public class LayoutLine : MonoBehaviourEx
{
	public UILabel CodeLabel;
	public UILabel TimeLabel;
	public UISprite Background;
	int id;
	public string Code;

	public void Init(string code, DateTime time, int id)
	{
		this.id = id;

		this.Code = code;
		this.CodeLabel.text = code;
		// The month name comes from localization keyed by the two-digit month, so March looks up
		// ID_Text_Month_03.
		this.TimeLabel.text = time.ToString("d  ") + LocalizationManager.GetLocalizedString("ID_Text_Month_" + time.ToString("MM"), true) + time.ToString("  yyyy   H:mm:ss");
		this.DeSelect();

		gameObject.SetActive(true);
	}

	public void OnClick()
	{
		(ViewController as LoadLayoutView).SelectLine(id);
	}

	public void Select()
	{
		Background.enabled = true;
	}

	public void DeSelect()
	{
		Background.enabled = false;
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
