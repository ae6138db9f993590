// Stand-in for UIGrid (NGUI): lays its children out in cells of cellWidth x cellHeight, in child
// order, in rows (Horizontal) or columns (Vertical) of maxPerLine (0: a single line).
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : UIWidgetContainer
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive;

	/// <summary>The children that take a cell, in order.</summary>
	public List<Transform> GetChildList()
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform t = transform.GetChild(i);
			if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
		}
		return list;
	}

	public void Reposition()
	{
		List<Transform> list = GetChildList();
		int x = 0, y = 0, maxX = 0, maxY = 0;
		foreach (Transform t in list)
		{
			float z = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * x, -cellHeight * y, z)
				: new Vector3(cellWidth * y, -cellHeight * x, z);
			maxX = System.Math.Max(maxX, x);
			maxY = System.Math.Max(maxY, y);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				y++;
			}
		}
		if (pivot == UIWidget.Pivot.TopLeft) return;
		// Shifts the block of cells so the pivot point of the block sits on the grid's origin.
		Vector2 po = NGUIMath.GetPivotOffset(pivot);
		int cols = arrangement == Arrangement.Horizontal ? maxX : maxY;
		int rows = arrangement == Arrangement.Horizontal ? maxY : maxX;
		float fx = cols * cellWidth * po.x;
		float fy = -rows * cellHeight * (1f - po.y);
		foreach (Transform t in list)
		{
			Vector3 p = t.localPosition;
			t.localPosition = new Vector3(p.x - fx, p.y - fy, p.z);
		}
	}

	void Start()
	{
		Reposition();
	}
}
