// Stand-in for NGUIMath (NGUI): pivot offsets, spring interpolation and rectangle constraining.
using System;
using UnityEngine;

public static class NGUIMath
{
	/// <summary>Pivot as a fraction of the rectangle: (0,0) bottom-left, (1,1) top-right.</summary>
	public static Vector2 GetPivotOffset(UIWidget.Pivot pv)
	{
		float x = 0f, y = 0f;
		if (pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Bottom) x = 0.5f;
		else if (pv == UIWidget.Pivot.TopRight || pv == UIWidget.Pivot.Right || pv == UIWidget.Pivot.BottomRight) x = 1f;
		if (pv == UIWidget.Pivot.Left || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Right) y = 0.5f;
		else if (pv == UIWidget.Pivot.TopLeft || pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.TopRight) y = 1f;
		return new Vector2(x, y);
	}

	/// <summary>Frame-rate independent spring: the fraction of the way covered in deltaTime, stepping per millisecond.</summary>
	public static float SpringLerp(float strength, float deltaTime)
	{
		if (deltaTime > 1f) deltaTime = 1f;
		int ms = Mathf.RoundToInt(deltaTime * 1000f);
		float step = Math.Min(1f, 0.001f * strength);
		return 1f - (float)Math.Pow(1f - step, ms);
	}

	public static Vector3 SpringLerp(Vector3 from, Vector3 to, float strength, float deltaTime)
	{
		return from + (to - from) * SpringLerp(strength, deltaTime);
	}

	/// <summary>Offset that moves the rectangle (minRect..maxRect) inside the area; a rectangle larger
	/// than the area only has to cover it.</summary>
	public static Vector2 ConstrainRect(Vector2 minRect, Vector2 maxRect, Vector2 minArea, Vector2 maxArea)
	{
		float ox = Constrain(minRect.x, maxRect.x, minArea.x, maxArea.x);
		float oy = Constrain(minRect.y, maxRect.y, minArea.y, maxArea.y);
		return new Vector2(ox, oy);
	}

	static float Constrain(float min, float max, float areaMin, float areaMax)
	{
		float diff = (max - min) - (areaMax - areaMin);
		if (diff > 0f)
		{
			areaMin -= diff;
			areaMax += diff;
		}
		float offset = 0f;
		if (min < areaMin) offset += areaMin - min;
		if (max > areaMax) offset -= max - areaMax;
		return offset;
	}
}
