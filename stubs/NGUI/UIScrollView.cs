// Stand-in for UIScrollView (NGUI): moves its clipped panel's content by drags (the panel moves, its
// clip offset moves back), lines the content up with the clip region, and keeps it inside on release.
using System;
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical, Unrestricted }

	public Movement movement = Movement.Horizontal;
	/// <summary>Set by a UICenterOnChild below: released drags then snap to the nearest child.</summary>
	[NonSerialized] public UICenterOnChild centerOnChild;

	public UIPanel panel
	{
		get { return GetComponent<UIPanel>(); }
	}

	public bool canMoveHorizontally
	{
		get { return movement != Movement.Vertical; }
	}

	public bool canMoveVertically
	{
		get { return movement != Movement.Horizontal; }
	}

	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		UIPanel p = panel;
		if (p != null) p.clipOffset = new Vector2(p.clipOffset.x - relative.x, p.clipOffset.y - relative.y);
	}

	/// <summary>Puts the content's top-left corner on the clip region's top-left corner.</summary>
	public void ResetPosition()
	{
		if (!gameObject.activeInHierarchy) return;
		StopSpring();
		Vector3 min, max;
		Vector2 clipMin, clipMax;
		if (!ContentBounds(out min, out max) || !ClipBounds(out clipMin, out clipMax)) return;
		MoveRelative(new Vector3(canMoveHorizontally ? clipMin.x - min.x : 0f, canMoveVertically ? clipMax.y - max.y : 0f, 0f));
	}

	/// <summary>Springs (or moves at once) the content back inside the clip region; false when it was inside.</summary>
	public bool RestrictWithinBounds(bool instant)
	{
		Vector3 min, max;
		Vector2 clipMin, clipMax;
		if (!ContentBounds(out min, out max) || !ClipBounds(out clipMin, out clipMax)) return false;
		Vector2 off = NGUIMath.ConstrainRect(new Vector2(min.x, min.y), new Vector2(max.x, max.y), clipMin, clipMax);
		Vector3 move = new Vector3(canMoveHorizontally ? off.x : 0f, canMoveVertically ? off.y : 0f, 0f);
		if (Mathf.Abs(move.x) < 0.001f && Mathf.Abs(move.y) < 0.001f) return false;
		if (instant) MoveRelative(move);
		else SpringPanel.Begin(gameObject, transform.localPosition + move, 13f);
		return true;
	}

	/// <summary>Follows a finger moving from one screen point to another, seen by camera cam.</summary>
	public void Drag(Vector2 fromScreen, Vector2 toScreen, Camera cam)
	{
		Vector3 a = transform.InverseTransformPoint(cam.ScreenToWorldPoint(new Vector3(fromScreen.x, fromScreen.y, 0f)));
		Vector3 b = transform.InverseTransformPoint(cam.ScreenToWorldPoint(new Vector3(toScreen.x, toScreen.y, 0f)));
		MoveRelative(new Vector3(canMoveHorizontally ? b.x - a.x : 0f, canMoveVertically ? b.y - a.y : 0f, 0f));
	}

	/// <summary>A drag starts (pressed) or ends: the end snaps to a child or back inside the bounds.</summary>
	public void Press(bool pressed)
	{
		if (pressed)
		{
			StopSpring();
			return;
		}
		if (centerOnChild != null) centerOnChild.Recenter();
		else RestrictWithinBounds(false);
	}

	void StopSpring()
	{
		SpringPanel sp = GetComponent<SpringPanel>();
		if (sp != null) sp.enabled = false;
	}

	/// <summary>Bounds of the active widgets below, in this object's space.</summary>
	bool ContentBounds(out Vector3 min, out Vector3 max)
	{
		min = max = Vector3.zero;
		bool any = false;
		foreach (UIWidget w in GetComponentsInChildren<UIWidget>())
		{
			if (!w.enabled) continue;
			foreach (Vector3 corner in w.worldCorners)
			{
				Vector3 p = transform.InverseTransformPoint(corner);
				min = any ? new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), 0f) : p;
				max = any ? new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), 0f) : p;
				any = true;
			}
		}
		return any;
	}

	bool ClipBounds(out Vector2 min, out Vector2 max)
	{
		min = max = Vector2.zero;
		UIPanel p = panel;
		if (p == null) return false;
		Vector3[] c = p.worldCorners;
		Vector3 lo = transform.InverseTransformPoint(c[0]), hi = transform.InverseTransformPoint(c[2]);
		min = new Vector2(lo.x, lo.y);
		max = new Vector2(hi.x, hi.y);
		return true;
	}
}
