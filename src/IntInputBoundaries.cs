/*
 * OnChange clamps the integer in Label to MinValue..MaxValue, e.g. 1500 becomes 999, and replaces
 * unparsable text with DefaultValue; the result is copied back into the UIInput being edited.
 */
using System;
using UnityEngine;

public class IntInputBoundaries : MonoBehaviourEx {

	public UILabel Label;
	public int MinValue = 1;
	public int MaxValue = 999;
	public int DefaultValue = 30;

	public void OnChange() {
		Int32 value;
		try {
			value = Convert.ToInt32(this.Label.text);
		} catch (Exception) {
			this.Label.text = DefaultValue.ToString();
			UIInput.current.value = this.Label.text;
			return;
		}
                
		if (value < this.MinValue) {
			this.Label.text = this.MinValue.ToString();
		}
		if (value > this.MaxValue) {
			this.Label.text = this.MaxValue.ToString();
		}
		UIInput.current.value = this.Label.text;
	}
}
