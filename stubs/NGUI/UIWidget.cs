// Stand-in for UIWidget (NGUI): a rectangle of the UI with size, pivot, depth and colour, whose
// sides can be anchored to other rectangles.
using UnityEngine;

public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	public Color color = Color.white;
	public Pivot pivot = Pivot.Center;
	public int width = 100;
	public int height = 100;
	public int depth;

	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint();
	public AnchorPoint bottomAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint();

	bool anchorsCached;

	public override float alpha
	{
		get { return color.a; }
		set { color = new Color(color.r, color.g, color.b, value); }
	}

	public Vector2 pivotOffset
	{
		get { return NGUIMath.GetPivotOffset(pivot); }
	}

	public override Vector3[] worldCorners
	{
		get
		{
			Vector2 po = pivotOffset;
			float x0 = -po.x * width, y0 = -po.y * height, x1 = x0 + width, y1 = y0 + height;
			return new[]
			{
				transform.TransformPoint(new Vector3(x0, y0, 0f)), transform.TransformPoint(new Vector3(x0, y1, 0f)),
				transform.TransformPoint(new Vector3(x1, y1, 0f)), transform.TransformPoint(new Vector3(x1, y0, 0f))
			};
		}
	}

	public bool isAnchored
	{
		get { return leftAnchor.target != null || rightAnchor.target != null || bottomAnchor.target != null || topAnchor.target != null; }
	}

	public void SetDimensions(int w, int h)
	{
		width = w;
		height = h;
	}

	/// <summary>Snaps the widget to whole pixels.</summary>
	public virtual void MakePixelPerfect()
	{
		Vector3 p = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), p.z);
	}

	/// <summary>Looks up the rectangles the anchors point at again.</summary>
	public void ResetAnchors()
	{
		anchorsCached = true;
		foreach (AnchorPoint a in new[] { leftAnchor, rightAnchor, bottomAnchor, topAnchor })
			a.rect = a.target != null ? a.target.GetComponent<UIRect>() : null;
	}

	/// <summary>Moves and resizes the widget so its anchored sides sit where their anchors say.</summary>
	public void UpdateAnchors()
	{
		if (!isAnchored || transform.parent == null) return;
		if (!anchorsCached) ResetAnchors();
		Vector2 po = pivotOffset;
		Vector3 p = transform.localPosition;
		float left = p.x - po.x * width, bottom = p.y - po.y * height;
		float right = left + width, top = bottom + height;
		if (leftAnchor.target != null) left = AnchorSide(leftAnchor, true);
		if (rightAnchor.target != null) right = AnchorSide(rightAnchor, true);
		if (bottomAnchor.target != null) bottom = AnchorSide(bottomAnchor, false);
		if (topAnchor.target != null) top = AnchorSide(topAnchor, false);
		width = Mathf.RoundToInt(right - left);
		height = Mathf.RoundToInt(top - bottom);
		transform.localPosition = new Vector3(left + po.x * width, bottom + po.y * height, p.z);
	}

	/// <summary>The anchored side's coordinate (x when horizontal, else y) in the parent's space.</summary>
	float AnchorSide(AnchorPoint a, bool horizontal)
	{
		Transform space = transform.parent;
		if (a.rect != null)
		{
			Vector3[] c = a.rect.worldCorners;
			Vector3 lo = space.InverseTransformPoint(c[0]);
			Vector3 hi = space.InverseTransformPoint(c[2]);
			float from = horizontal ? lo.x : lo.y, to = horizontal ? hi.x : hi.y;
			return from + (to - from) * a.relative + a.absolute;
		}
		Vector3 pt = space.InverseTransformPoint(a.target.position);
		return (horizontal ? pt.x : pt.y) + a.absolute;
	}

	protected virtual void Start()
	{
		UpdateAnchors();
	}
}
