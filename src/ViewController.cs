using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of every window. WindowsManager creates the window inactive, then the caller shows it:
/// Show runs Init once, places the window's UIPanel above the windows already shown, puts an
/// input blocker behind it when InputBlockNeeded, and plays the show animation. Close plays the
/// hide animation, raises OnWindowClosed and destroys the window.
/// The window root needs a UIPanel; its depth is the window depth and its alpha is animated.
/// </summary>
public class ViewController : MonoBehaviourEx
{
	#region Sub-types

	public enum WindowState
	{
		/// <summary>
		/// Created or preloaded but not shown yet, or closed.
		/// </summary>
		Hidden,

		/// <summary>
		/// Show animation running.
		/// </summary>
		Showing,

		/// <summary>
		/// Fully shown; only now does the window take the back button.
		/// </summary>
		Visible,

		/// <summary>
		/// Hide animation running after Close.
		/// </summary>
		Hiding
	}

	/// <summary>
	/// What a window hands to the window rebuilt for a new screen orientation.
	/// </summary>
	public class ViewTransientData
	{
		/// <summary>
		/// Close handlers of other objects, so they still hear the rebuilt window close.
		/// </summary>
		public Action<ViewController> WindowClosedHandlers;
	}

	#endregion

	#region Constants

	/// <summary>
	/// Gap between the top panel of the shown windows and a newly shown window; the input blocker
	/// takes the depth just below the window.
	/// </summary>
	protected const int DepthStep = 10;

	/// <summary>
	/// The blocker sits this far behind the window (away from the UI camera), so the window's own
	/// colliders are hit first.
	/// </summary>
	private const float BlockerZOffset = 1f;

	#endregion

	#region Events

	/// <summary>
	/// Raised once, at the end of the frame the window was first shown, when its layout has its
	/// real size.
	/// </summary>
	public event Action<ViewController> OnActualSizeInit;

	/// <summary>
	/// Raised when showing gives the window a new depth; WindowsManager then adds it to the
	/// visible list.
	/// </summary>
	public event Action<ViewController> OnDepthChanged;

	/// <summary>
	/// Raised after the hide animation, just before the window is destroyed.
	/// </summary>
	public event Action<ViewController> OnWindowClosed;

	/// <summary>
	/// Raised when the show animation has finished.
	/// </summary>
	public event Action<ViewController> OnWindowWasShown;

	#endregion

	#region Fields

	/// <summary>
	/// Whether a full-screen blocker is put behind the window so taps do not reach the board or the
	/// windows below. Off for overlays such as the in-game bar.
	/// </summary>
	[SerializeField]
	protected bool inputBlockNeeded = true;

	protected UIPanel cachedPanel;

	private static GameObject inputBlockerPrefab;

	private WindowState state = WindowState.Hidden;

	/// <summary>
	/// Root panel depth from the prefab; a shown window never goes below it.
	/// </summary>
	private int baseDepth;

	private bool initCalled;

	private bool actualSizeRaised;

	private bool closed;

	private int alphaTweenId = -1;

	private GameObject inputBlocker;

	#endregion

	#region Properties

	public int ID { get; set; }

	/// <summary>
	/// "typeName!id", the form WindowsManager.GetWindow(string) parses.
	/// </summary>
	public string UniqueID
	{
		get
		{
			if (TypeInfo == null)
			{
				return string.Empty;
			}
			return WindowsManager.GetFullWindowTypeName(TypeInfo) + "!" + ID;
		}
	}

	public IWindowStarter TypeInfo { get; set; }

	public ViewController Parent { get; set; }

	public WindowsManager.DeviceScreenOrientation Layout { get; set; }

	public bool IsPreloaded { get; set; }

	public WindowState State
	{
		get { return state; }
	}

	public bool InputBlockNeeded
	{
		get { return inputBlockNeeded; }
	}

	public bool ProcessBackButton
	{
		get { return this is IBackButtonProcessor; }
	}

	public UIPanel CachedPanel
	{
		get
		{
			if (cachedPanel == null)
			{
				cachedPanel = GetComponent<UIPanel>();
				if (cachedPanel == null)
				{
					cachedPanel = gameObject.AddComponent<UIPanel>();
				}
			}
			return cachedPanel;
		}
	}

	public int Depth
	{
		get { return CachedPanel.depth; }
	}

	/// <summary>
	/// Seconds of the standard show and hide fades, from the core settings.
	/// </summary>
	protected float ShowHideTime
	{
		get { return InstancesManager.Settings.windowShowHideTime; }
	}

	#endregion

	#region Static

	/// <summary>
	/// Loads the shared input blocker prefab once, when the window system starts.
	/// </summary>
	public static void PreloadResources()
	{
		if (inputBlockerPrefab == null)
		{
			inputBlockerPrefab = CoreEngineLoadableResources.Load<GameObject>(CoreEngineLoadableResources.GUI_InputBlocker);
		}
	}

	/// <summary>
	/// Makes a blocker under parent: the GUI/InputBlocker prefab (or a bare object) with a
	/// BoxCollider covering the whole screen, on the given layer. A UI-layer collider under the
	/// touch makes InputManager treat the touch as over the interface, so the board gets nothing.
	/// </summary>
	public static GameObject CreateInputBlocker(Transform parent, int layer, string name)
	{
		PreloadResources();
		GameObject blocker;
		if (inputBlockerPrefab != null)
		{
			blocker = Instantiate(inputBlockerPrefab, parent);
		}
		else
		{
			blocker = new GameObject(name);
			blocker.transform.parent = parent;
		}
		blocker.name = name;
		blocker.layer = layer;
		blocker.transform.localScale = Vector3.one;

		// Centred on the UI root, whatever the offset of the window it belongs to.
		UIRoot root = InstancesManager.WindowsManager.UIRoot;
		Vector3 centre = root != null ? root.transform.position : (parent != null ? parent.position : Vector3.zero);
		float z = parent != null ? parent.position.z : centre.z;
		blocker.transform.position = new Vector3(centre.x, centre.y, z);
		Vector3 local = blocker.transform.localPosition;
		blocker.transform.localPosition = new Vector3(local.x, local.y, local.z + BlockerZOffset);

		// In UI units the screen is at most manualHeight high and, up to a 4:1 aspect, four times
		// that wide; a square of four times the larger side covers it in either orientation.
		float side = root != null ? 4f * Mathf.Max(root.manualWidth, root.manualHeight) : 4f * Mathf.Max(Screen.width, Screen.height);
		BoxCollider box = blocker.GetComponent<BoxCollider>();
		if (box == null)
		{
			box = blocker.AddComponent<BoxCollider>();
		}
		box.center = Vector3.zero;
		box.size = new Vector3(side, side, 1f);
		box.enabled = true;
		return blocker;
	}

	#endregion

	#region Lifecycle

	protected override void Awake()
	{
		base.Awake();
		cachedPanel = CachedPanel;
		baseDepth = cachedPanel.depth;
	}

	/// <summary>
	/// Runs once, on the first Show, after the starter's SetupModels. Views fill their content and
	/// then call base.Init, which keeps the window transparent until its show animation.
	/// </summary>
	public virtual void Init()
	{
		SetAlpha(0f);
	}

	/// <summary>
	/// Receives what the window of the other orientation handed over (null for a new window).
	/// </summary>
	public virtual void InitTransiented(ViewTransientData data)
	{
		if (data != null && data.WindowClosedHandlers != null)
		{
			OnWindowClosed += data.WindowClosedHandlers;
		}
	}

	public virtual ViewTransientData GetTransientData()
	{
		ViewTransientData data = new ViewTransientData();
		if (OnWindowClosed != null)
		{
			foreach (Delegate handler in OnWindowClosed.GetInvocationList())
			{
				// WindowsManager subscribes every window it creates, so its own handler is not
				// carried over.
				if (handler.Target is WindowsManager || ReferenceEquals(handler.Target, this))
				{
					continue;
				}
				data.WindowClosedHandlers += (Action<ViewController>)handler;
			}
		}
		return data;
	}

	protected override void OnDestroy()
	{
		CancelAlphaTween();
		if (state != WindowState.Hidden)
		{
			SetState(WindowState.Hidden);
		}
		base.OnDestroy();
	}

	#endregion

	#region Showing and hiding

	public void Show()
	{
		if (state == WindowState.Showing || state == WindowState.Visible)
		{
			return;
		}
		BeginShow();
		ShowAnimation();
	}

	/// <summary>
	/// Shows without animation, used for windows rebuilt on rotation.
	/// </summary>
	public void ShowImmediate()
	{
		if (state == WindowState.Visible)
		{
			return;
		}
		CancelAlphaTween();
		BeginShow();
		SetAlpha(1f);
		OnShown();
	}

	/// <summary>
	/// Plays the hide animation; OnWindowClosed follows when it ends. A window that was never
	/// shown closes at once.
	/// </summary>
	public void Close()
	{
		if (closed || state == WindowState.Hiding)
		{
			return;
		}
		if (state == WindowState.Hidden)
		{
			FinishClose();
			return;
		}
		SetState(WindowState.Hiding);
		HideAnimation();
	}

	/// <summary>
	/// Removes the window from WindowsManager and destroys it, without raising OnWindowClosed.
	/// </summary>
	public void DestroyWindow(bool immediate)
	{
		closed = true;
		CancelAlphaTween();
		if (state != WindowState.Hidden)
		{
			SetState(WindowState.Hidden);
		}
		if (TypeInfo != null)
		{
			InstancesManager.WindowsManager.RemoveWindow(this);
		}
		if (immediate)
		{
			DestroyImmediate(gameObject);
		}
		else
		{
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// The default back button action closes the window.
	/// </summary>
	public virtual void OnBackButton()
	{
		Close();
	}

	protected virtual void ShowAnimation()
	{
		AnimateAlpha(0f, 1f, OnShown);
	}

	protected virtual void HideAnimation()
	{
		AnimateAlpha(CachedPanel.alpha, 0f, OnHidden);
	}

	/// <summary>
	/// End of the show animation.
	/// </summary>
	protected void OnShown()
	{
		if (state != WindowState.Showing)
		{
			return;
		}
		SetState(WindowState.Visible);
		if (OnWindowWasShown != null)
		{
			OnWindowWasShown(this);
		}
	}

	/// <summary>
	/// End of the hide animation.
	/// </summary>
	protected void OnHidden()
	{
		if (state != WindowState.Hiding)
		{
			return;
		}
		FinishClose();
	}

	/// <summary>
	/// Tweens the window panel's alpha over the standard show/hide time, then calls onComplete.
	/// A running alpha tween is cancelled first.
	/// </summary>
	public void AnimateAlpha(float from, float to, Action onComplete)
	{
		CancelAlphaTween();
		SetAlpha(from);
		float time = ShowHideTime;
		if (time <= 0f)
		{
			SetAlpha(to);
			if (onComplete != null)
			{
				onComplete();
			}
			return;
		}
		alphaTweenId = LeanTween.value(gameObject, SetAlpha, from, to, time).setOnComplete(() =>
		{
			alphaTweenId = -1;
			if (onComplete != null)
			{
				onComplete();
			}
		}).uniqueId;
	}

	/// <summary>
	/// Hook for subclasses that track shown windows.
	/// </summary>
	protected virtual void OnStateChanged(WindowState newState)
	{
		if (newState == WindowState.Hidden && inputBlocker != null)
		{
			inputBlocker.SetActive(false);
		}
	}

	#endregion

	#region Private

	private void SetState(WindowState newState)
	{
		state = newState;
		OnStateChanged(newState);
	}

	private void BeginShow()
	{
		closed = false;
		gameObject.SetActive(true);
		if (!initCalled)
		{
			initCalled = true;
			Init();
		}
		SetState(WindowState.Showing);
		PlaceAboveShownWindows();
		if (inputBlockNeeded)
		{
			AttachInputBlocker();
		}
		if (!actualSizeRaised)
		{
			actualSizeRaised = true;
			StartCoroutine(RaiseActualSizeInit());
		}
	}

	private IEnumerator RaiseActualSizeInit()
	{
		yield return new WaitForEndOfFrame();
		if (OnActualSizeInit != null)
		{
			OnActualSizeInit(this);
		}
	}

	private void FinishClose()
	{
		closed = true;
		CancelAlphaTween();
		SetState(WindowState.Hidden);
		gameObject.SetActive(false);
		if (OnWindowClosed != null)
		{
			OnWindowClosed(this);
		}
		DestroyWindow(false);
	}

	private void SetAlpha(float alpha)
	{
		if (CachedPanel != null)
		{
			CachedPanel.alpha = alpha;
		}
	}

	private void CancelAlphaTween()
	{
		if (alphaTweenId != -1)
		{
			LeanTween.cancel(gameObject, alphaTweenId, false);
			alphaTweenId = -1;
		}
	}

	/// <summary>
	/// Highest panel depth inside this window, child panels included.
	/// </summary>
	private int TopPanelDepth()
	{
		int top = Depth;
		UIPanel[] panels = GetComponentsInChildren<UIPanel>(true);
		for (int i = 0; i < panels.Length; i++)
		{
			if (panels[i].depth > top)
			{
				top = panels[i].depth;
			}
		}
		return top;
	}

	/// <summary>
	/// Gives the window the depth DepthStep above the top panel of every other shown window that
	/// is not hiding (but never below its prefab depth), moving child panels along, then raises
	/// OnDepthChanged.
	/// </summary>
	private void PlaceAboveShownWindows()
	{
		int target = baseDepth;
		List<ViewController> shown = InstancesManager.WindowsManager.VisibleViews;
		for (int i = 0; i < shown.Count; i++)
		{
			ViewController view = shown[i];
			// A window already fading out does not push the new one up.
			if (view == null || view == this || view.State == WindowState.Hiding)
			{
				continue;
			}
			int above = view.TopPanelDepth() + DepthStep;
			if (above > target)
			{
				target = above;
			}
		}

		int delta = target - Depth;
		if (delta != 0)
		{
			UIPanel[] panels = GetComponentsInChildren<UIPanel>(true);
			for (int i = 0; i < panels.Length; i++)
			{
				panels[i].depth += delta;
			}
		}

		if (OnDepthChanged != null)
		{
			OnDepthChanged(this);
		}
	}

	private void AttachInputBlocker()
	{
		if (inputBlocker == null)
		{
			inputBlocker = CreateInputBlocker(transform, gameObject.layer, "InputBlocker");
		}
		inputBlocker.SetActive(true);
		// Without a panel of its own the blocker belongs to the window's panel: NGUI ranks it with
		// the window, above every window below, and the window's nearer widgets win ties. A panel
		// brought by the prefab is put just below the window.
		UIPanel blockerPanel = inputBlocker.GetComponent<UIPanel>();
		if (blockerPanel != null)
		{
			blockerPanel.depth = Depth - 1;
		}
	}

	#endregion
}
