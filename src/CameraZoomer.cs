using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Pinch zoom and one-finger pan of the camera it sits on, driven by InputManager (Move, Zoom,
/// ResetMove, ResetZoom). Zoom is a percentage of the camera's view as the scene sets it up: 100
/// shows the whole board, targetZoom is the closest rest value. The projection maths live in the
/// subclass (OrthoCameraZoomer); this class keeps the gesture state, the events, the programmatic
/// zoom-outs and the saved state.
/// Initialisation (PostInit) waits until every Start of the scene has run, then raises
/// OnZoomInitializationComplete.
/// </summary>
public abstract class CameraZoomer : MonoBehaviourEx
{
	#region Events

	public event Action<Vector2> OnMove;

	public event Action<Vector2> OnStartMove;

	public event Action<Vector2> OnStopMove;

	/// <summary>
	/// current, min and max as the subclass measures them (OrthoCameraZoomer: ortho sizes).
	/// </summary>
	public event Action<float, float, float> OnZoom;

	public event Action<float, float, float> OnStopZoom;

	/// <summary>
	/// Raised once after the first PostInit; the argument tells whether a saved state was restored.
	/// </summary>
	public event Action<bool> OnZoomInitializationComplete;

	#endregion

	#region Settings

	/// <summary>
	/// Closest zoom, in percent of the starting view.
	/// </summary>
	public float targetZoom = 200f;

	/// <summary>
	/// Finger travel in pixels below which a pan or a pinch does not start.
	/// </summary>
	public float zoomDistanceTreshold = 10f;

	public bool disableZoom;

	/// <summary>
	/// Part of the screen that takes gestures, in fractions of the screen size.
	/// </summary>
	public Rect sensitiveArea = new Rect(0f, 0f, 1f, 1f);

	/// <summary>
	/// World rectangle the view must stay inside. With no size it is the camera's starting view,
	/// which the scene makes hold the whole board.
	/// </summary>
	public Rect boardBounds = new Rect(0f, 0f, 0f, 0f);

	/// <summary>
	/// PlayerPrefs key prefix of the saved zoom and position.
	/// </summary>
	public string saveKey = "CameraZoomer";

	#endregion

	#region State

	protected Camera cachedCamera;

	protected Transform cameraTransform;

	protected float currentZoom = 100f;

	protected bool isZooming;

	protected bool isZoomingInPoint;

	protected bool isMoving;

	protected bool isMoveStarted;

	protected float zoomStartDistance;

	protected float zoomStartValue;

	/// <summary>
	/// Screen position the pan measures from; zero until the first move.
	/// </summary>
	protected Vector2 lastMovePosition;

	/// <summary>
	/// World offset still to be applied by ApplyMove.
	/// </summary>
	protected Vector3 lastTouchMetrics;

	private static CameraZoomer current;

	private bool initialized;

	/// <summary>
	/// A ZoomOut before initialisation (a new game built in Start) means the saved view is stale.
	/// </summary>
	private bool zoomOutRequested;

	private bool sourceRecorded;

	private float sourceOrthoSize;

	/// <summary>
	/// Screen width over height when the starting view was recorded.
	/// </summary>
	private float sourceAspect;

	private Vector3 sourcePosition;

	private Vector2 leftBottomPoint;

	private Vector2 rightTopPoint;

	private int zoomTweenId = -1;

	private InputManager registeredIn;

	#endregion

	#region Properties

	public static CameraZoomer Instance
	{
		get
		{
			if (current == null)
			{
				current = FindObjectOfType<CameraZoomer>();
			}
			return current;
		}
	}

	public bool IsEnabled
	{
		get { return initialized && enabled && gameObject.activeInHierarchy; }
	}

	public bool IsMoving
	{
		get { return isMoving; }
	}

	public bool IsZooming
	{
		get { return isZooming; }
	}

	public bool IsZoomingInPoint
	{
		get { return isZoomingInPoint; }
	}

	/// <summary>
	/// True while a ZoomOut or ZoomOutInPoint tween runs; pinches and pans wait for it.
	/// </summary>
	public bool IsZoomingOut
	{
		get { return zoomTweenId != -1; }
	}

	/// <summary>
	/// Zoom in percent; setting it zooms about the centre of the sensitive area.
	/// </summary>
	public float CurrentZoom
	{
		get { return currentZoom; }
		set
		{
			if (!IsEnabled)
			{
				return;
			}
			ZoomImpl(value / 100f, SensitiveAreaRect.center);
			ApplyZoom();
		}
	}

	/// <summary>
	/// The sensitive area in screen pixels.
	/// </summary>
	public Rect SensitiveAreaRect
	{
		get
		{
			return new Rect(sensitiveArea.x * Screen.width, sensitiveArea.y * Screen.height,
				sensitiveArea.width * Screen.width, sensitiveArea.height * Screen.height);
		}
	}

	/// <summary>
	/// World corners of the area the view must stay inside.
	/// </summary>
	public Vector2 LeftBottomPoint
	{
		get { return leftBottomPoint; }
	}

	public Vector2 RightTopPoint
	{
		get { return rightTopPoint; }
	}

	/// <summary>
	/// Screen centre in pixels, where the camera position is seen.
	/// </summary>
	protected int screenWidthShift
	{
		get { return Screen.width / 2; }
	}

	protected int screenHeightShift
	{
		get { return Screen.height / 2; }
	}

	#endregion

	#region Lifecycle

	protected override void Awake()
	{
		base.Awake();
		current = this;
		cachedCamera = GetComponent<Camera>();
		cameraTransform = transform;
	}

	private void Start()
	{
		RegisterInInputManager();
		WindowsManager.OnDeviceOrientationChanged += OnDeviceOrientationChanged;
		StartCoroutine(InitializeAfterStart());
	}

	private void OnEnable()
	{
		if (initialized)
		{
			RegisterInInputManager();
		}
	}

	private void OnDisable()
	{
		if (registeredIn != null)
		{
			registeredIn.ZoomObjectRemove(this);
		}
		registeredIn = null;
	}

	protected override void OnDestroy()
	{
		WindowsManager.OnDeviceOrientationChanged -= OnDeviceOrientationChanged;
		StopZoomTween();
		if (ReferenceEquals(current, this))
		{
			current = null;
		}
		base.OnDestroy();
	}

	private IEnumerator InitializeAfterStart()
	{
		// By the next frame every Start of the scene has run, so all subscribers hear the event.
		yield return null;
		bool restored = PostInit(!zoomOutRequested);
		zoomOutRequested = false;
		if (OnZoomInitializationComplete != null)
		{
			OnZoomInitializationComplete(restored);
		}
	}

	/// <summary>
	/// Puts the camera back to its starting view, lets the subclass measure it (InitialSetup),
	/// builds the move area and, when asked, restores the saved zoom and position. Returns whether
	/// a saved state was restored. Runs again when the screen rotates.
	/// </summary>
	public virtual bool PostInit(bool restoreState)
	{
		if (cachedCamera == null)
		{
			return false;
		}
		if (!sourceRecorded)
		{
			sourceOrthoSize = cachedCamera.orthographicSize;
			sourceAspect = (float)Screen.width / Screen.height;
			sourcePosition = cameraTransform.position;
			sourceRecorded = true;
		}
		StopZoomTween();
		// A narrower screen (after a rotation) gets a taller starting view of the same width, so the
		// whole board stays in sight.
		cachedCamera.orthographicSize = sourceOrthoSize * Mathf.Max(1f, sourceAspect * Screen.height / Screen.width);
		cameraTransform.position = sourcePosition;

		isZooming = false;
		isZoomingInPoint = false;
		isMoving = false;
		isMoveStarted = false;
		zoomStartDistance = 0f;
		zoomStartValue = 0f;
		lastMovePosition = Vector2.zero;
		lastTouchMetrics = Vector3.zero;
		currentZoom = 100f;

		UpdateBounds();
		InitialSetup();
		UpdateMoveArea();
		initialized = true;

		return restoreState && RestoreState();
	}

	#endregion

	#region Subclass work

	/// <summary>
	/// Measures the camera in its starting (100 %) view.
	/// </summary>
	protected abstract void InitialSetup();

	/// <summary>
	/// Pinch with two fingers at these screen positions.
	/// </summary>
	protected abstract void ZoomImpl(Vector2 pos1, Vector2 pos2);

	/// <summary>
	/// Zoom to zoomValue times the starting view (2 = 200 %) about a screen point.
	/// </summary>
	protected abstract void ZoomImpl(float zoomValue, Vector2 focusPoint);

	/// <summary>
	/// Zoom to zoomValue times the starting view with the camera moved to a world point.
	/// </summary>
	protected abstract void ZoomInPointImpl(float zoomValue, Vector2 movePoint);

	/// <summary>
	/// Applies what the Zoom*Impl calls prepared.
	/// </summary>
	protected abstract void ApplyZoom();

	/// <summary>
	/// Rebuilds the range of camera positions from LeftBottomPoint, RightTopPoint and the view size.
	/// </summary>
	public abstract void UpdateMoveArea();

	protected abstract void MoveRelativeImpl(Vector2 direction);

	/// <summary>
	/// Pan by a finger at this screen position.
	/// </summary>
	protected abstract void MoveImpl(Vector2 position, bool UseSensitiveArea = true);

	public abstract void MoveFromHint(Vector2 position);

	/// <summary>
	/// Applies what MoveImpl prepared.
	/// </summary>
	protected abstract void ApplyMove();

	public abstract void ClampCameraPosition(Vector3 newPosition);

	#endregion

	#region Gestures

	public void Move(Vector2 position, bool useSensitiveArea)
	{
		if (!IsEnabled || IsZoomingOut)
		{
			return;
		}
		MoveImpl(position, useSensitiveArea);
		ApplyMove();
	}

	public void Zoom(Vector2 pos1, Vector2 pos2)
	{
		if (!IsEnabled || disableZoom)
		{
			return;
		}
		ZoomImpl(pos1, pos2);
		ApplyZoom();
	}

	/// <summary>
	/// Ends a pan (OnStopMove if one had started) and anchors the next one at pos, so it continues
	/// without a jump.
	/// </summary>
	public void ResetMove(Vector2 pos)
	{
		bool wasStarted = isMoveStarted;
		isMoveStarted = false;
		isMoving = false;
		lastTouchMetrics = Vector3.zero;
		lastMovePosition = pos;
		if (wasStarted)
		{
			RaiseStopMoveEvent(pos);
		}
	}

	/// <summary>
	/// Ends a zoom; the next pinch takes a new baseline.
	/// </summary>
	public virtual void ResetZoom()
	{
		isZooming = false;
		isZoomingInPoint = false;
		zoomStartDistance = 0f;
	}

	#endregion

	#region Programmatic zoom

	/// <summary>
	/// Back to the whole board (100 %, starting position) over time seconds; 0 is immediate.
	/// </summary>
	public void ZoomOut(float time)
	{
		if (!initialized)
		{
			zoomOutRequested = true;
			return;
		}
		StartZoomTween(1f, sourcePosition, time);
	}

	/// <summary>
	/// Zooms to zoom times the starting view (limited to 100 %..targetZoom) with the camera moving
	/// onto the world point under the screen point, over time seconds.
	/// </summary>
	public void ZoomOutInPoint(Vector2 point, float zoom, float time)
	{
		if (!initialized)
		{
			return;
		}
		Vector3 world = cachedCamera.ScreenToWorldPoint(new Vector3(point.x, point.y, 0f));
		StartZoomTween(zoom, new Vector3(world.x, world.y, cameraTransform.position.z), time);
	}

	/// <summary>
	/// Snaps the camera to whole screen pixels.
	/// </summary>
	public void MakePixelPerfect()
	{
		if (!IsEnabled)
		{
			return;
		}
		float unit = CMHelper.returnUnitsFromPixelsInDepth(cachedCamera, 1f, 0f);
		if (unit <= 0f)
		{
			return;
		}
		Vector3 p = cameraTransform.position;
		ClampCameraPosition(new Vector3(Mathf.Round(p.x / unit) * unit, Mathf.Round(p.y / unit) * unit, p.z));
		RaiseMoveEvent(cameraTransform.position);
	}

	private void StartZoomTween(float zoomFactor, Vector3 target, float time)
	{
		StopZoomTween();
		float low = Mathf.Min(1f, targetZoom / 100f);
		float high = Mathf.Max(1f, targetZoom / 100f);
		float to = Mathf.Clamp(zoomFactor, low, high);
		if (time <= 0f)
		{
			ZoomInPointStep(to, target);
			FinishZoomTween();
			return;
		}
		float from = currentZoom / 100f;
		Vector3 start = cameraTransform.position;
		zoomTweenId = LeanTween.value(gameObject, (float t) =>
		{
			ZoomInPointStep(from + (to - from) * t, start + (target - start) * t);
		}, 0f, 1f, time).setOnComplete(FinishZoomTween).uniqueId;
	}

	private void ZoomInPointStep(float zoomFactor, Vector3 position)
	{
		if (!IsEnabled)
		{
			return;
		}
		float z = cameraTransform.position.z;
		ZoomInPointImpl(zoomFactor, new Vector2(position.x, position.y));
		ApplyZoom();
		// A programmatic zoom is no gesture: InputManager keeps routing taps to the board.
		isZooming = false;
		isZoomingInPoint = false;
		// The in-point zoom places the camera from a 2D point; the camera keeps its own depth.
		Vector3 p = cameraTransform.position;
		if (p.z != z)
		{
			cameraTransform.position = new Vector3(p.x, p.y, z);
		}
		RaiseMoveEvent(cameraTransform.position);
	}

	private void FinishZoomTween()
	{
		zoomTweenId = -1;
		ResetZoom();
	}

	private void StopZoomTween()
	{
		if (zoomTweenId != -1)
		{
			LeanTween.cancel(gameObject, zoomTweenId, false);
			zoomTweenId = -1;
		}
	}

	#endregion

	#region Events raising

	protected void RaiseMoveEvent(Vector3 pos)
	{
		if (OnMove != null)
		{
			OnMove(new Vector2(pos.x, pos.y));
		}
	}

	protected void RaiseStartMoveEvent(Vector2 pos)
	{
		if (OnStartMove != null)
		{
			OnStartMove(pos);
		}
	}

	protected void RaiseStopMoveEvent(Vector2 pos)
	{
		if (OnStopMove != null)
		{
			OnStopMove(pos);
		}
	}

	protected void RaiseZoomEvent(float current, float min, float max)
	{
		if (OnZoom != null)
		{
			OnZoom(current, min, max);
		}
	}

	protected void RaiseStopZoomEvent(float current, float min, float max)
	{
		if (OnStopZoom != null)
		{
			OnStopZoom(current, min, max);
		}
	}

	#endregion

	#region Saved state

	/// <summary>
	/// Stores zoom and camera position (PlayerPrefs integers, in hundredths); InstancesManager calls
	/// it on pause and quit.
	/// </summary>
	public void Save()
	{
		if (!initialized || cameraTransform == null)
		{
			return;
		}
		Vector3 p = cameraTransform.position;
		PlayerPrefs.SetInt(saveKey + ".Zoom", Mathf.RoundToInt(currentZoom * 100f));
		PlayerPrefs.SetInt(saveKey + ".X", Mathf.RoundToInt(p.x * 100f));
		PlayerPrefs.SetInt(saveKey + ".Y", Mathf.RoundToInt(p.y * 100f));
		PlayerPrefs.SetInt(saveKey + ".Saved", 1);
	}

	private bool RestoreState()
	{
		if (PlayerPrefs.GetInt(saveKey + ".Saved", 0) != 1)
		{
			return false;
		}
		float zoom = PlayerPrefs.GetInt(saveKey + ".Zoom", 10000) / 100f;
		float x = PlayerPrefs.GetInt(saveKey + ".X", 0) / 100f;
		float y = PlayerPrefs.GetInt(saveKey + ".Y", 0) / 100f;
		ZoomInPointStep(zoom / 100f, new Vector3(x, y, cameraTransform.position.z));
		return true;
	}

	#endregion

	#region Private

	private void RegisterInInputManager()
	{
		registeredIn = InstancesManager.InputManager;
		if (registeredIn != null)
		{
			registeredIn.ZoomObjectRegistration(this);
		}
	}

	/// <summary>
	/// From the board bounds, or else from the corners of the starting view.
	/// </summary>
	private void UpdateBounds()
	{
		if (boardBounds.width > 0f && boardBounds.height > 0f)
		{
			leftBottomPoint = new Vector2(boardBounds.x, boardBounds.y);
			rightTopPoint = new Vector2(boardBounds.xMax, boardBounds.yMax);
			return;
		}
		Vector3 lb = cachedCamera.ViewportToWorldPoint(new Vector3(0f, 0f, 0f));
		Vector3 rt = cachedCamera.ViewportToWorldPoint(new Vector3(1f, 1f, 0f));
		leftBottomPoint = new Vector2(lb.x, lb.y);
		rightTopPoint = new Vector2(rt.x, rt.y);
	}

	/// <summary>
	/// The view is rebuilt for the new screen shape and the zoom and position are kept.
	/// </summary>
	private void OnDeviceOrientationChanged()
	{
		if (!initialized)
		{
			return;
		}
		float zoom = currentZoom;
		Vector3 position = cameraTransform.position;
		PostInit(false);
		ZoomInPointStep(zoom / 100f, position);
	}

	#endregion
}
