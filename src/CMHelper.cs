using System;
using UnityEngine;

/// <summary>
/// Camera maths helpers.
/// </summary>
public static class CMHelper
{
	/// <summary>
	/// World length covered by a horizontal run of pixels at the given distance from the camera.
	/// For an orthographic camera the distance does not matter.
	/// </summary>
	public static float returnUnitsFromPixelsInDepth(Camera cam, float pixels, float depth)
	{
		Vector3 a = cam.ScreenToWorldPoint(new Vector3(0f, 0f, depth));
		Vector3 b = cam.ScreenToWorldPoint(new Vector3(pixels, 0f, depth));
		float dx = b.x - a.x;
		float dy = b.y - a.y;
		float dz = b.z - a.z;
		return (float)Math.Sqrt(dx * dx + dy * dy + dz * dz);
	}
}
