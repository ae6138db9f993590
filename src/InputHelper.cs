using UnityEngine;

/// <summary>
/// Activity view shown while the game waits for the server or a store, and the global input
/// switch.
/// </summary>
public static class InputHelper
{
	/// <summary>
	/// Above every window (windows are stacked from their prefab depth in small steps).
	/// </summary>
	private const int ActivityViewDepth = 10000;

	private static GameObject activityView;

	public static bool IsActivityViewShown
	{
		get { return activityView != null && activityView.activeSelf; }
	}

	/// <summary>
	/// Shows a full-screen blocker over the whole UI, so neither the board nor any window takes a
	/// tap until HideActivityView. Calls do not nest: one Hide ends any number of Shows.
	/// </summary>
	public static void ShowActivityView()
	{
		if (activityView == null)
		{
			activityView = CreateActivityView();
		}
		activityView.SetActive(true);
	}

	public static void HideActivityView()
	{
		if (activityView != null)
		{
			activityView.SetActive(false);
		}
	}

	/// <summary>
	/// Stops InputManager from handing touches to the board (taps, pans and pinches); the back
	/// button still works.
	/// </summary>
	public static void SwitchOFF()
	{
		InstancesManager.InputManager.BlockInputManager = true;
	}

	public static void SwitchON()
	{
		InstancesManager.InputManager.BlockInputManager = false;
	}

	/// <summary>
	/// Made under the UI root, which survives scene loads, on the root's (UI) layer.
	/// </summary>
	private static GameObject CreateActivityView()
	{
		UIRoot root = InstancesManager.WindowsManager.UIRoot;
		Transform parent = root != null ? root.transform : null;
		int layer = root != null ? root.gameObject.layer : 0;
		GameObject view = ViewController.CreateInputBlocker(parent, layer, "ActivityView");
		UIPanel panel = view.GetComponent<UIPanel>();
		if (panel == null)
		{
			panel = view.AddComponent<UIPanel>();
		}
		panel.depth = ActivityViewDepth;
		return view;
	}
}
