// Stand-in for UIRoot (NGUI): top of a UI hierarchy; scales it so that the screen height equals
// activeHeight virtual pixels (flexible: the real pixels, clamped; constrained: the design size).
using System.Collections.Generic;
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public enum Scaling { Flexible, Constrained }

	public static readonly List<UIRoot> list = new List<UIRoot>();

	public Scaling scalingStyle = Scaling.Flexible;
	public int manualWidth = 1280;
	public int manualHeight = 720;
	public int minimumHeight = 320;
	public int maximumHeight = 1536;
	public bool fitWidth;
	public bool fitHeight = true;

	/// <summary>Screen height in virtual pixels.</summary>
	public int activeHeight
	{
		get
		{
			float sw = Screen.width, sh = Screen.height;
			float aspect = sh > 0f ? sw / sh : 1f;
			if (scalingStyle == Scaling.Flexible)
				return Mathf.RoundToInt(Mathf.Clamp(sh, minimumHeight, maximumHeight));
			float design = (float)manualWidth / manualHeight;
			if (fitWidth && fitHeight) return design > aspect ? Mathf.RoundToInt(manualWidth / aspect) : manualHeight;
			if (fitWidth) return Mathf.RoundToInt(manualWidth / aspect);
			if (fitHeight) return manualHeight;
			return design < aspect ? Mathf.RoundToInt(manualWidth / aspect) : manualHeight;
		}
	}

	/// <summary>Sets the root's scale so activeHeight virtual pixels span the UI camera's view (2 units
	/// high, an orthographic size of 1); when it changed and updateAnchors is set, re-anchors the widgets.</summary>
	public void UpdateScale(bool updateAnchors = true)
	{
		int h = activeHeight;
		if (h <= 0) return;
		float size = 2f / h;
		Vector3 ls = transform.localScale;
		if (Mathf.Approximately(ls.x, size) && Mathf.Approximately(ls.y, size) && Mathf.Approximately(ls.z, size)) return;
		transform.localScale = new Vector3(size, size, size);
		if (updateAnchors)
			foreach (UIWidget w in GetComponentsInChildren<UIWidget>())
				w.UpdateAnchors();
	}

	void OnEnable()
	{
		list.Add(this);
	}

	void OnDisable()
	{
		list.Remove(this);
	}

	void Start()
	{
		UpdateScale(false);
	}

	void Update()
	{
		UpdateScale(true);
	}
}
