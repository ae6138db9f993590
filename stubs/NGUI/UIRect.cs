// Stand-in for UIRect (NGUI): base of widgets and panels – alpha inherited down the hierarchy and
// the rectangle's corners in the world.
using System;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	/// <summary>Ties one side of a widget to a point of another rectangle: relative 0..1 between the
	/// target's left/bottom (0) and right/top (1) side, plus absolute pixels.</summary>
	[Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public float relative;
		public int absolute;
		[NonSerialized] public UIRect rect;
	}

	public abstract float alpha { get; set; }

	/// <summary>Corners in world space: bottom-left, top-left, top-right, bottom-right.</summary>
	public abstract Vector3[] worldCorners { get; }

	/// <summary>The nearest rectangle above this one in the hierarchy.</summary>
	public UIRect parent
	{
		get
		{
			for (Transform t = transform.parent; t != null; t = t.parent)
			{
				UIRect r = t.GetComponent<UIRect>();
				if (r != null) return r;
			}
			return null;
		}
	}

	/// <summary>Own alpha multiplied by the alpha of every rectangle above.</summary>
	public float finalAlpha
	{
		get
		{
			UIRect p = parent;
			return p != null ? alpha * p.finalAlpha : alpha;
		}
	}
}
