// Stand-in for UIInput (NGUI): an editable text field shown through its label (the label's first text
// is the hint shown while the field is empty); raises onChange when the value changes and onSubmit on Submit.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public enum InputType { Standard, AutoCorrect, Password }

	/// <summary>The input whose onChange or onSubmit delegates are running.</summary>
	public static UIInput current;

	public UILabel label;
	public InputType inputType = InputType.Standard;
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] string mValue = "";

	[NonSerialized] bool mInit;
	[NonSerialized] string mDefaultText = "";

	public string value
	{
		get { return mValue; }
		set
		{
			Init();
			string v = value ?? "";
			if (mValue == v) return;
			mValue = v;
			UpdateLabel();
			Run(onChange);
		}
	}

	/// <summary>Finishes the entry: runs onSubmit with current set to this input.</summary>
	public void Submit()
	{
		if (gameObject.activeInHierarchy) Run(onSubmit);
	}

	void Run(List<EventDelegate> list)
	{
		if (current != null) return;
		current = this;
		try
		{
			EventDelegate.Execute(list);
		}
		finally
		{
			current = null;
		}
	}

	void Init()
	{
		if (mInit) return;
		mInit = true;
		if (label != null) mDefaultText = label.text;
	}

	void UpdateLabel()
	{
		if (label == null) return;
		if (mValue.Length == 0) label.text = mDefaultText;
		else label.text = inputType == InputType.Password ? new string('*', mValue.Length) : mValue;
	}

	void Start()
	{
		Init();
		UpdateLabel();
	}
}
