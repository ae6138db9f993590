// Stand-in for UICamera (NGUI): turns the touches over UI colliders seen by its camera into NGUI's
// messages (OnPress(bool), OnDrag(Vector2), OnClick) and drags the scroll view the touched object
// belongs to; tells whether a touch is over the UI.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 lastPos;
		public Vector2 totalDelta;
		public GameObject pressed;
		public bool dragStarted;
		public UIScrollView scrollView;
	}

	public static readonly List<UICamera> list = new List<UICamera>();
	/// <summary>The touch whose events are being sent.</summary>
	public static MouseOrTouch currentTouch;

	/// <summary>Layers whose colliders receive events (ANDed with the camera's culling mask).</summary>
	public int eventReceiverMask = -1;
	/// <summary>Pixels a touch must travel before it counts as a drag instead of a click.</summary>
	public float touchDragThreshold = 40f;

	static readonly Dictionary<int, MouseOrTouch> touches = new Dictionary<int, MouseOrTouch>();

	public Camera cachedCamera
	{
		get { return GetComponent<Camera>(); }
	}

	/// <summary>True while a touch is down on a UI object or over one.</summary>
	public static bool isOverUI
	{
		get
		{
			foreach (MouseOrTouch t in touches.Values)
				if (t.pressed != null) return true;
			for (int i = 0; i < Input.touchCount; i++)
				if (Raycast(Input.GetTouch(i).position) != null) return true;
			return false;
		}
	}

	/// <summary>The UI object under a screen point: of the first camera that hits any, the one with the
	/// highest panel and widget depth.</summary>
	public static GameObject Raycast(Vector2 screenPos)
	{
		foreach (UICamera uc in list)
		{
			Camera cam = uc.cachedCamera;
			if (cam == null || !cam.enabled) continue;
			int mask = cam.cullingMask & uc.eventReceiverMask;
			GameObject best = null;
			int bestDepth = int.MinValue;
			foreach (RaycastHit hit in Physics.RaycastAll(cam.ScreenPointToRay(new Vector3(screenPos.x, screenPos.y, 0f)), cam.farClipPlane))
			{
				GameObject go = hit.transform.gameObject;
				if ((mask & (1 << go.layer)) == 0) continue;
				UIWidget w = go.GetComponent<UIWidget>();
				UIPanel p = NGUITools.FindInParents<UIPanel>(go);
				int depth = (p != null ? p.depth * 1000 : 0) + (w != null ? w.depth : 0);
				if (best == null || depth > bestDepth)
				{
					best = go;
					bestDepth = depth;
				}
			}
			if (best != null) return best;
		}
		return null;
	}

	void OnEnable()
	{
		list.Add(this);
	}

	void OnDisable()
	{
		list.Remove(this);
	}

	void Update()
	{
		if (list.Count == 0 || list[0] != this) return;
		for (int i = 0; i < Input.touchCount; i++)
		{
			Touch touch = Input.GetTouch(i);
			MouseOrTouch mt;
			if (!touches.TryGetValue(touch.fingerId, out mt))
			{
				if (touch.phase != TouchPhase.Began) continue;
				mt = new MouseOrTouch();
				touches[touch.fingerId] = mt;
			}
			currentTouch = mt;
			ProcessTouch(mt, touch);
			currentTouch = null;
		}
	}

	void ProcessTouch(MouseOrTouch mt, Touch touch)
	{
		mt.lastPos = touch.phase == TouchPhase.Began ? touch.position : mt.pos;
		mt.pos = touch.position;
		if (touch.phase == TouchPhase.Began)
		{
			mt.pressed = Raycast(mt.pos);
			mt.totalDelta = Vector2.zero;
			mt.dragStarted = false;
			mt.scrollView = mt.pressed != null ? NGUITools.FindInParents<UIScrollView>(mt.pressed) : null;
			Send(mt.pressed, "OnPress", true);
		}
		else if (mt.pressed != null && touch.phase == TouchPhase.Moved)
		{
			Vector2 delta = mt.pos - mt.lastPos;
			mt.totalDelta = mt.totalDelta + delta;
			if (!mt.dragStarted && mt.totalDelta.magnitude > touchDragThreshold)
			{
				mt.dragStarted = true;
				if (mt.scrollView != null) mt.scrollView.Press(true);
			}
			else if (mt.dragStarted)
			{
				Camera cam = cachedCamera;
				if (mt.scrollView != null && cam != null) mt.scrollView.Drag(mt.lastPos, mt.pos, cam);
				Send(mt.pressed, "OnDrag", delta);
			}
		}
		if (touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled) return;
		touches.Remove(touch.fingerId);
		if (mt.pressed == null) return;
		GameObject pressed = mt.pressed;
		mt.pressed = null;
		Send(pressed, "OnPress", false);
		if (mt.dragStarted && mt.scrollView != null) mt.scrollView.Press(false);
		if (!mt.dragStarted && touch.phase == TouchPhase.Ended && Raycast(mt.pos) == pressed && pressed.activeInHierarchy)
			pressed.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
	}

	static void Send(GameObject go, string message, object arg)
	{
		if (go != null && go.activeInHierarchy) go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
	}
}
