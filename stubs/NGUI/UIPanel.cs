// Stand-in for UIPanel (NGUI): groups the widgets below it; has a draw depth, an alpha for all of
// them and an optional clip region that scroll views move.
using System;
using UnityEngine;

public class UIPanel : UIRect
{
	public delegate void OnClippingMoved(UIPanel panel);

	public int depth;
	[SerializeField] float mAlpha = 1f;
	/// <summary>Clip region in the panel's space, before the clip offset; a zero size means no clipping
	/// (the panel spans its camera's view).</summary>
	public Vector2 clipCenter;
	public Vector2 clipSize;
	[SerializeField] Vector2 mClipOffset;

	[NonSerialized] public OnClippingMoved onClipMove;

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp(value, 0f, 1f); }
	}

	public bool hasClipping
	{
		get { return clipSize.x > 0f && clipSize.y > 0f; }
	}

	/// <summary>Shifts the clip region; scroll views move the panel and shift this back by the same
	/// amount, so the region stays put on screen while the content moves.</summary>
	public Vector2 clipOffset
	{
		get { return mClipOffset; }
		set
		{
			if (Mathf.Abs(mClipOffset.x - value.x) <= 0.001f && Mathf.Abs(mClipOffset.y - value.y) <= 0.001f) return;
			mClipOffset = value;
			if (onClipMove != null) onClipMove(this);
		}
	}

	public override Vector3[] worldCorners
	{
		get
		{
			if (hasClipping)
			{
				float x0 = clipCenter.x + mClipOffset.x - clipSize.x * 0.5f, x1 = x0 + clipSize.x;
				float y0 = clipCenter.y + mClipOffset.y - clipSize.y * 0.5f, y1 = y0 + clipSize.y;
				return new[]
				{
					transform.TransformPoint(new Vector3(x0, y0, 0f)), transform.TransformPoint(new Vector3(x0, y1, 0f)),
					transform.TransformPoint(new Vector3(x1, y1, 0f)), transform.TransformPoint(new Vector3(x1, y0, 0f))
				};
			}
			Camera cam = NGUITools.FindCameraForLayer(gameObject.layer);
			if (cam != null)
			{
				return new[]
				{
					cam.ViewportToWorldPoint(new Vector3(0f, 0f, 0f)), cam.ViewportToWorldPoint(new Vector3(0f, 1f, 0f)),
					cam.ViewportToWorldPoint(new Vector3(1f, 1f, 0f)), cam.ViewportToWorldPoint(new Vector3(1f, 0f, 0f))
				};
			}
			float w = Screen.width * 0.5f, h = Screen.height * 0.5f;
			return new[]
			{
				transform.TransformPoint(new Vector3(-w, -h, 0f)), transform.TransformPoint(new Vector3(-w, h, 0f)),
				transform.TransformPoint(new Vector3(w, h, 0f)), transform.TransformPoint(new Vector3(w, -h, 0f))
			};
		}
	}

	/// <summary>Visible height in the panel's own units.</summary>
	public float height
	{
		get
		{
			if (hasClipping) return clipSize.y;
			Vector3[] c = worldCorners;
			return transform.InverseTransformPoint(c[1]).y - transform.InverseTransformPoint(c[0]).y;
		}
	}
}
