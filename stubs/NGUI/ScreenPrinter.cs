// Stand-in screen dump of the stand-in player (no Unity counterpart): lists what NGUI and 2D Toolkit
// would draw, as text lines.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine.StandIn
{
	public static class ScreenPrinter
	{
		/// <summary>
		/// One block per window (an active child of an active UI Root that has an enabled UIPanel), in
		/// ascending panel depth:
		///   window NAME depth D alpha A
		///     label NAME: TEXT          (enabled, visible UILabel; line breaks written as \n)
		///     sprite NAME: SPRITENAME   (enabled, visible UISprite)
		///     texture NAME: WxH|none    (enabled, visible UITexture: its texture's size)
		///     button NAME[ disabled]    (enabled UIButton; "disabled" when it would ignore clicks)
		///     input NAME: VALUE         (UIInput; a password as *)
		///     toggle NAME: on|off       (UIToggle)
		///     progress NAME: VALUE      (UIProgressBar)
		/// (visible: not transparent and not wholly outside a clipping panel), then one line per active,
		/// enabled 2D Toolkit sprite outside the UI that a camera draws (a clipped sprite only while its
		/// clip rectangle is not empty):
		///   tile NAME SPRITENAME R,G,B,A at X,Y
		/// (colour with two decimals, X,Y the rounded screen position of its object; blanks in NAME become _).
		/// A filter keeps only the lines that contain it, ignoring case.
		/// </summary>
		public static string Print(string filter)
		{
			List<string> lines = new List<string>();
			foreach (UIRoot root in UIRoot.list.ToArray())
			{
				if (root == null || !root.gameObject.activeInHierarchy) continue;
				List<UIPanel> windows = new List<UIPanel>();
				for (int i = 0; i < root.transform.childCount; i++)
				{
					UIPanel panel = root.transform.GetChild(i).GetComponent<UIPanel>();
					if (panel != null && panel.enabled && panel.gameObject.activeInHierarchy) windows.Add(panel);
				}
				foreach (UIPanel w in windows.OrderBy(p => p.depth))
				{
					lines.Add("window " + w.gameObject.name + " depth " + w.depth + " alpha " + F(w.finalAlpha));
					Walk(w.transform, lines);
				}
			}
			Dictionary<int, Camera> cameras = new Dictionary<int, Camera>();
			foreach (tk2dBaseSprite s in tk2dBaseSprite.live.ToArray())
			{
				if (s == null || !s.enabled || !s.gameObject.activeInHierarchy || NGUITools.FindInParents<UIRoot>(s.gameObject) != null) continue;
				tk2dClippedSprite clipped = s as tk2dClippedSprite;
				if (clipped != null && (clipped.ClipRect.width <= 0f || clipped.ClipRect.height <= 0f)) continue;
				if (!cameras.TryGetValue(s.gameObject.layer, out Camera cam))
					cameras[s.gameObject.layer] = cam = NGUITools.FindCameraForLayer(s.gameObject.layer);
				if (cam == null) continue;
				Vector3 p = cam.WorldToScreenPoint(s.transform.position);
				Color c = s.color;
				lines.Add("tile " + s.gameObject.name.Replace(' ', '_') + " " + (string.IsNullOrEmpty(s.spriteName) ? "none" : s.spriteName) + " "
					+ F(c.r) + "," + F(c.g) + "," + F(c.b) + "," + F(c.a) + " at " + Mathf.RoundToInt(p.x) + "," + Mathf.RoundToInt(p.y));
			}
			if (!string.IsNullOrEmpty(filter))
				lines = lines.Where(l => l.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
			return string.Concat(lines.Select(l => l + "\n"));
		}

		static void Walk(Transform t, List<string> lines)
		{
			GameObject go = t.gameObject;
			if (!go.activeInHierarchy) return;
			string name = go.name;
			UILabel label = go.GetComponent<UILabel>();
			if (Drawn(label)) lines.Add("  label " + name + ": " + (label.text ?? "").Replace("\n", "\\n"));
			UISprite sprite = go.GetComponent<UISprite>();
			if (Drawn(sprite)) lines.Add("  sprite " + name + ": " + sprite.spriteName);
			UITexture texture = go.GetComponent<UITexture>();
			if (Drawn(texture)) lines.Add("  texture " + name + ": " + (texture.mainTexture == null ? "none" : texture.mainTexture.width + "x" + texture.mainTexture.height));
			UIButton button = go.GetComponent<UIButton>();
			if (button != null && button.enabled) lines.Add("  button " + name + (button.isEnabled ? "" : " disabled"));
			UIInput input = go.GetComponent<UIInput>();
			if (input != null && input.enabled) lines.Add("  input " + name + ": " + (input.inputType == UIInput.InputType.Password ? new string('*', input.value.Length) : input.value));
			UIToggle toggle = go.GetComponent<UIToggle>();
			if (toggle != null && toggle.enabled) lines.Add("  toggle " + name + ": " + (toggle.value ? "on" : "off"));
			UIProgressBar bar = go.GetComponent<UIProgressBar>();
			if (bar != null && bar.enabled) lines.Add("  progress " + name + ": " + F(bar.value));
			for (int i = 0; i < t.childCount; i++) Walk(t.GetChild(i), lines);
		}

		/// <summary>Enabled, not transparent, and not wholly outside the clip region of a panel above it.</summary>
		static bool Drawn(UIWidget w)
		{
			if (w == null || !w.enabled || w.finalAlpha < 0.001f) return false;
			Vector3[] c = w.worldCorners;
			for (Transform t = w.transform; t != null; t = t.parent)
			{
				UIPanel panel = t.GetComponent<UIPanel>();
				if (panel == null || !panel.hasClipping) continue;
				Vector3[] clip = panel.worldCorners;
				if (c[2].x <= clip[0].x || c[0].x >= clip[2].x || c[2].y <= clip[0].y || c[0].y >= clip[2].y) return false;
			}
			return true;
		}

		static string F(float v)
		{
			return v.ToString("0.00", CultureInfo.InvariantCulture);
		}
	}
}
