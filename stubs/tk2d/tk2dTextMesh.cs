// Stand-in for tk2dTextMesh (2D Toolkit): text drawn with a tk2d font; changes take effect on Commit
// (or at the end of the frame), showing at most maxChars characters.
using System;
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
	public tk2dFontData font;
	public int maxChars = 16;
	public Vector3 scale = Vector3.one;
	[SerializeField] string _text = "";

	[NonSerialized] bool dirty = true;

	public string text
	{
		get { return _text; }
		set
		{
			_text = value ?? "";
			dirty = true;
		}
	}

	/// <summary>The text as last committed.</summary>
	public string FormattedText { get; private set; } = "";

	public void Commit()
	{
		FormattedText = _text.Length > maxChars ? _text.Substring(0, maxChars) : _text;
		dirty = false;
	}

	/// <summary>Sets the scale that draws a texel as one pixel, keeping any mirroring.</summary>
	public void MakePixelPerfect()
	{
		scale = new Vector3(Mathf.Sign(scale.x), Mathf.Sign(scale.y), Mathf.Sign(scale.z));
		dirty = true;
	}

	void LateUpdate()
	{
		if (dirty) Commit();
	}
}
