// Stand-in for NGUITools (NGUI): hierarchy look-ups and the immediate refresh of a UI subtree.
using UnityEngine;

public static class NGUITools
{
	/// <summary>The component T on the object itself or its nearest ancestor.</summary>
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}

	/// <summary>Brings every active widget under root up to date now instead of on its next frame
	/// (here: re-applies their anchors, as there are no draw calls to build).</summary>
	public static void ImmediatelyCreateDrawCalls(GameObject root)
	{
		foreach (UIWidget w in root.GetComponentsInChildren<UIWidget>())
			w.UpdateAnchors();
	}

	/// <summary>The first enabled camera that draws the given layer.</summary>
	public static Camera FindCameraForLayer(int layer)
	{
		foreach (Camera cam in Camera.allCameras)
			if (cam != null && cam.enabled && (cam.cullingMask & (1 << layer)) != 0)
				return cam;
		return null;
	}
}
