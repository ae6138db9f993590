// Stand-in for LTBezierPath (LeanTween): a path of cubic Bezier curves, four points each (start, end
// control, start control, end), travelled at even speed across the curves.
using System;
using UnityEngine;

public class LTBezierPath
{
	public Vector3[] pts;
	public float length;
	float[] lengths;

	public LTBezierPath(Vector3[] pts)
	{
		this.pts = pts;
		int curves = pts.Length / 4;
		lengths = new float[curves];
		for (int k = 0; k < curves; k++)
		{
			Vector3 prev = Curve(k, 0f);
			for (int s = 1; s <= 20; s++)
			{
				Vector3 next = Curve(k, s / 20f);
				Vector3 d = next - prev;
				lengths[k] += (float)Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
				prev = next;
			}
			length += lengths[k];
		}
	}

	/// <summary>The point at a fraction (0..1) of the whole path's length.</summary>
	public Vector3 point(float ratio)
	{
		if (lengths.Length == 0) return pts.Length > 0 ? pts[0] : Vector3.zero;
		float d = Mathf.Clamp(ratio, 0f, 1f) * length;
		for (int k = 0; k < lengths.Length; k++)
		{
			if (d <= lengths[k] || k == lengths.Length - 1)
				return Curve(k, lengths[k] > 0f ? Mathf.Clamp(d / lengths[k], 0f, 1f) : 1f);
			d -= lengths[k];
		}
		return pts[pts.Length - 1];
	}

	Vector3 Curve(int k, float t)
	{
		Vector3 a = pts[4 * k], c1 = pts[4 * k + 2], c2 = pts[4 * k + 1], b = pts[4 * k + 3];
		float u = 1f - t;
		return a * (u * u * u) + c1 * (3f * u * u * t) + c2 * (3f * u * t * t) + b * (t * t * t);
	}
}
