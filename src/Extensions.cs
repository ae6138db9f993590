using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Extension helpers of the game: component look-ups on GameObjects, sprite alpha, pixel
/// rounding, screen ratio checks and small collection helpers.
/// </summary>
public static class Extensions
{
	// Screen ratios closer than this count as equal (1.333 and 1.34 are both 4:3).
	private const float RatioTolerance = 0.02f;

	#region Component look-ups
	public static InputSink InputSink(this GameObject go)
	{
		return go.GetComponent<InputSink>();
	}

	public static InputSink AddInputSinkIfNeeded(this GameObject go)
	{
		var sink = go.GetComponent<InputSink>();
		if (sink == null)
		{
			sink = go.AddComponent<InputSink>();
		}
		return sink;
	}

	public static tk2dBaseSprite Sprite(this GameObject go)
	{
		return go.GetComponent<tk2dBaseSprite>();
	}

	public static tk2dTextMesh Text(this GameObject go)
	{
		return go.GetComponent<tk2dTextMesh>();
	}

	public static UIWidget UIWidget(this GameObject go)
	{
		return go.GetComponent<UIWidget>();
	}

	public static UISprite UISprite(this GameObject go)
	{
		return go.GetComponent<UISprite>();
	}

	public static UILabel UILabel(this GameObject go)
	{
		return go.GetComponent<UILabel>();
	}

	public static UIPanel UIPanel(this GameObject go)
	{
		return go.GetComponent<UIPanel>();
	}

	// The window this object belongs to: the ViewController on it or on the nearest parent.
	public static ViewController ViewController(this GameObject go)
	{
		return FindInParents<ViewController>(go);
	}

	// The UI root above this object (or on it).
	public static UIRoot UIRoot(this GameObject go)
	{
		return FindInParents<UIRoot>(go);
	}

	// The panel that draws this object: its own or the nearest parent's.
	public static UIPanel UIPanelAsParent(this GameObject go)
	{
		return FindInParents<UIPanel>(go);
	}

	/// <summary>
	/// The scene layer whose cameras draw this object's layer, or null.
	/// </summary>
	public static SceneLayer SceneLayer(this GameObject go)
	{
		var layers = InstancesManager.SceneLayersManager.Layers;
		int mask = 1 << go.layer;
		for (int i = 0; i < layers.Count; i++)
		{
			var cameras = layers[i].cameras;
			for (int j = 0; j < cameras.Count; j++)
			{
				if (cameras[j] != null && (cameras[j].cullingMask & mask) != 0)
				{
					return layers[i];
				}
			}
		}
		return null;
	}

	private static T FindInParents<T>(GameObject go) where T : Component
	{
		var current = go.transform;
		while (current != null)
		{
			var component = current.GetComponent<T>();
			if (component != null)
			{
				return component;
			}
			current = current.parent;
		}
		return null;
	}
	#endregion

	#region Sprites
	// Changes only the alpha, keeping the sprite's tint.
	public static void SetAlpha(this tk2dBaseSprite sprite, float alpha)
	{
		Color color = sprite.color;
		color.a = alpha;
		sprite.color = color;
	}

	/// <summary>
	/// Fades the sprite's alpha with a LeanTween value tween on its object, so LeanTween.cancel of
	/// the object or of the returned tween stops it.
	/// </summary>
	public static LTDescr TweenSpriteAlpha(this tk2dBaseSprite sprite, float from, float to, float time)
	{
		return LeanTween.value(sprite.gameObject, (float alpha) =>
		{
			if (sprite != null)
			{
				sprite.SetAlpha(alpha);
			}
		}, from, to, time);
	}

	/// <summary>
	/// Keeps a background covering the whole view of the camera that draws it. The art covers the
	/// screen pixel for pixel (one unit per pixel at zoom 100%); the zoomed-out camera (this runs
	/// after zoom initialization) shows more than that, so the sprite is centred on the camera and
	/// scaled by the camera's view height over the screen height.
	/// </summary>
	public static void MakeFullScreen(this tk2dSprite sprite)
	{
		var layer = sprite.gameObject.SceneLayer();
		if (layer == null || layer.mainCamera == null || Screen.height <= 0)
		{
			return;
		}
		var camera = layer.mainCamera;
		var cameraPosition = camera.transform.position;
		sprite.transform.position = new Vector3(cameraPosition.x, cameraPosition.y, sprite.transform.position.z);
		float factor = Mathf.Max(1f, camera.orthographicSize * 2f / Screen.height);
		sprite.scale = new Vector3(factor, factor, 1f);
	}
	#endregion

	#region Vectors and screen
	/// <summary>
	/// Rounds to whole units (pixels of the pixel-perfect cameras). With keepZ the depth, which
	/// carries the draw order, is left as it is.
	/// </summary>
	public static Vector3 Round(this Vector3 v, bool keepZ = true)
	{
		return new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), keepZ ? v.z : Mathf.Round(v.z));
	}

	public static Vector3 Z(this Vector3 v, float z)
	{
		return new Vector3(v.x, v.y, z);
	}

	public static bool IsScreen43()
	{
		return IsScreenRatio(4f / 3f);
	}

	// Long side over short side, so both orientations give the same ratio.
	public static bool IsScreenRatio(float ratio)
	{
		float width = Screen.width;
		float height = Screen.height;
		if (width <= 0f || height <= 0f)
		{
			return false;
		}
		float screenRatio = Mathf.Max(width, height) / Mathf.Min(width, height);
		return Mathf.Abs(screenRatio - ratio) < RatioTolerance;
	}
	#endregion

	#region Collections and text
	public static bool ListEqual<T>(this List<T> a, List<T> b)
	{
		if (a == null || b == null)
		{
			return a == b;
		}
		if (a.Count != b.Count)
		{
			return false;
		}
		var comparer = EqualityComparer<T>.Default;
		for (int i = 0; i < a.Count; i++)
		{
			if (!comparer.Equals(a[i], b[i]))
			{
				return false;
			}
		}
		return true;
	}

	public static bool DictionaryEqual<TK, TV>(this Dictionary<TK, TV> a, Dictionary<TK, TV> b)
	{
		if (a == null || b == null)
		{
			return a == b;
		}
		if (a.Count != b.Count)
		{
			return false;
		}
		var comparer = EqualityComparer<TV>.Default;
		foreach (var pair in a)
		{
			TV value;
			if (!b.TryGetValue(pair.Key, out value) || !comparer.Equals(pair.Value, value))
			{
				return false;
			}
		}
		return true;
	}

	// A shallow copy; null stays null.
	public static List<T> CloneList<T>(this List<T> list)
	{
		return list == null ? null : new List<T>(list);
	}

	// The last item, or default(T) for an empty list.
	public static T _Last<T>(this List<T> list)
	{
		return list.Count > 0 ? list[list.Count - 1] : default(T);
	}

	/// <summary>
	/// Localization ID for a text such as a model path: "ID_" and the text with every character
	/// other than a letter or digit turned into '_' ("Settings.AudioSettings" gives
	/// "ID_Settings_AudioSettings"). An empty text gives an empty ID.
	/// </summary>
	public static string TryGetLocalizationIDForText(this string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return string.Empty;
		}
		var id = new StringBuilder("ID_", text.Length + 3);
		for (int i = 0; i < text.Length; i++)
		{
			id.Append(char.IsLetterOrDigit(text[i]) ? text[i] : '_');
		}
		return id.ToString();
	}
	#endregion
}
