/*
 * Drives an orthographic camera's zoom and pan. Pinch, value and point zoom requests set toOrtho;
 * ApplyZoom then sets the camera size, shifts the camera toward the focus and clamps it to
 * moveArea. Drags set lastTouchMetrics, which ApplyMove adds to the camera position. InitialSetup
 * derives the ortho range from the starting size and targetZoom, with extra room below it for
 * spring overshoot, and subscribes the move and zoom handlers that PostInit removes before calling
 * the base. When a move ends, the largest recent drag delta starts a LeanTween glide; when a zoom
 * ends beyond SpringCalmVal, a short tween eases the zoom back to it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Zoomer/OrthoZoomer")]
public class OrthoCameraZoomer : CameraZoomer
{
	/// <summary>
	/// The ratio SpringTargetVal/SpringCalmVal widens the lower ortho limit. With the defaults it
	/// is 1.2, so orthoMin is divided by 1.2 and zoom can pass the closest level by that factor
	/// before springing back to SpringCalmVal.
	/// </summary>
	public float SpringTargetVal = 120f;

	public float SpringCalmVal = 100f;

	protected Vector3 initialPosition = Vector3.zero;

	protected Vector2 ResolutionShiftTouchPosition = Vector2.zero;

	protected Vector2 ResolutionNormalizedShiftTouchPosition = Vector2.zero;

	/// <summary>
	/// OnStartMove fills this queue with five zeros, and MoveImpl dequeues one item before each
	/// enqueue, so it holds the last five drag deltas during a drag.
	/// </summary>
	private Queue<Vector2> PushPositions = new Queue<Vector2>(5);

	/// <summary>
	/// -1 means no tween is running. For the inertia tween, a value other than -1 also means
	/// battery resources are held and must be released.
	/// </summary>
	private int leanTweenIDInertia = -1;

	private int leanTweenIDSpring = -1;

	protected float orthoSource;

	protected float orthoTarget;

	protected float orthoCurrent;

	protected float orthoMin;

	protected float orthoMax;

	[HideInInspector]
	public float toOrtho;

	protected Rect moveArea;

	protected Vector2 screenCenter;

	protected Vector2 zoomMovePos = Vector2.zero;

	protected Vector3 centerOfZoomShift = Vector3.zero;

	public float OrthoSource => orthoSource;

	public Rect MoveArea => moveArea;

	public override bool PostInit(bool restoreState)
	{
		OnStartMove -= OrthoCameraZoomer_OnStartMove;
		OnStopMove -= OrthoCameraZoomer_OnStopMove;
		OnStopZoom -= CameraZoomer_OnStopZoom;
		return base.PostInit(restoreState);
	}

	/// <summary>
	/// Example: an orthographic size of 10 and a targetZoom of 200 give orthoTarget = 100/200*10 =
	/// 5, so the range is 5..10. With zoom enabled, orthoMin then becomes 5/1.2 ≈ 4.17.
	/// </summary>
	protected override void InitialSetup()
	{
		orthoSource = orthoCurrent = toOrtho = cachedCamera.orthographicSize;
		orthoTarget = 100f / targetZoom * orthoSource;
		initialPosition = cameraTransform.position;
		orthoMin = Mathf.Min(orthoSource, orthoTarget);
		orthoMax = Mathf.Max(orthoSource, orthoTarget);
		screenCenter = new Vector2(screenWidthShift, screenHeightShift);
		ResolutionShiftTouchPosition.x = screenWidthShift;
		ResolutionShiftTouchPosition.y = screenHeightShift;
		cachedCamera.orthographicSize = orthoSource;
		Vector2 centerAtSource = cachedCamera.ScreenToWorldPoint(new Vector3(SensitiveAreaRect.center.x, SensitiveAreaRect.center.y, 1f));
		// The size is set to the target only to measure where the sensitive-area centre lands in
		// world space at each size; the source size is restored right after.
		cachedCamera.orthographicSize = orthoTarget;
		Vector2 centerAtTarget = cachedCamera.ScreenToWorldPoint(new Vector3(SensitiveAreaRect.center.x, SensitiveAreaRect.center.y, 1f));
		cachedCamera.orthographicSize = orthoSource;
		if (orthoTarget.Equals(orthoSource))
		{
			centerOfZoomShift = Vector3.zero;
		}
		else
		{
			// This is the world shift of the area centre per unit of ortho change; ApplyZoom
			// moves the camera back by it times the signed size delta to keep that centre steady.
			centerOfZoomShift = new Vector3((centerAtTarget.x - centerAtSource.x) / (orthoTarget - orthoSource), (centerAtTarget.y - centerAtSource.y) / (orthoTarget - orthoSource), 0f);
		}
		OnStartMove += OrthoCameraZoomer_OnStartMove;
		OnStopMove += OrthoCameraZoomer_OnStopMove;
		if (!disableZoom)
		{
			orthoMin /= SpringTargetVal / SpringCalmVal;
		}
		OnStopZoom += CameraZoomer_OnStopZoom;
	}

	public override void ResetZoom()
	{
		base.ResetZoom();
		RaiseStopZoomEvent(orthoCurrent, orthoSource, orthoTarget);
	}

	/// <summary>
	/// The first call records the start distance and size. Nothing changes until the finger
	/// distance moves past the retina-scaled threshold, and the threshold is folded into the ratio
	/// so the size starts from the start value without a jump. Example: start distance 100 and
	/// threshold 10 give distance 110 → start size, and distance 220 → half of it.
	/// </summary>
	protected override void ZoomImpl(Vector2 pos1, Vector2 pos2)
	{
		if (!IsZoomingOut)
		{
			float distance = Vector2.Distance(pos1, pos2);
			if (zoomStartDistance == 0f)
			{
				zoomStartDistance = distance;
				zoomStartValue = orthoCurrent;
			}
			if (SensitiveAreaRect.Contains(pos1) && SensitiveAreaRect.Contains(pos2) && !(Mathf.Abs(distance - zoomStartDistance) < zoomDistanceTreshold * Platformer.CurRetinaScale))
			{
				if (zoomStartDistance <= distance)
				{
					toOrtho = zoomStartValue * ((zoomStartDistance + zoomDistanceTreshold * Platformer.CurRetinaScale) / distance);
				}
				else
				{
					toOrtho = zoomStartValue * ((zoomStartDistance - zoomDistanceTreshold * Platformer.CurRetinaScale) / distance);
				}
				if (toOrtho < orthoMin)
				{
					// At a limit, the start distance and value are rebased, so reversing the pinch
					// leaves the limit at once.
					zoomStartDistance = distance;
					zoomStartValue = orthoMin;
					toOrtho = orthoMin;
				}
				else if (toOrtho > orthoMax)
				{
					zoomStartDistance = distance;
					zoomStartValue = orthoMax;
					toOrtho = orthoMax;
				}
				else
				{
					Vector2 midpoint = (pos1 + pos2) * 0.5f;
					// The midpoint offset from ResolutionShiftTouchPosition is divided by the area
					// size and doubled, so a midpoint on the edge of a screen-wide area gives ±1.
					// It is left unchanged when the size is clamped.
					ResolutionNormalizedShiftTouchPosition = new Vector2((midpoint.x - ResolutionShiftTouchPosition.x) / SensitiveAreaRect.width, (midpoint.y - ResolutionShiftTouchPosition.y) / SensitiveAreaRect.height) * 2f;
				}
				isZooming = true;
			}
		}
	}

	/// <summary>
	/// zoomValue is a factor of the source size: 2 gives half of orthoSource. Unlike a pinch,
	/// isZooming is set without any threshold.
	/// </summary>
	protected override void ZoomImpl(float zoomValue, Vector2 focusPoint)
	{
		toOrtho = orthoSource / zoomValue;
		if (toOrtho < orthoMin)
		{
			zoomStartValue = orthoMin;
			toOrtho = orthoMin;
		}
		else if (toOrtho > orthoMax)
		{
			zoomStartValue = orthoMax;
			toOrtho = orthoMax;
		}
		else
		{
			ResolutionNormalizedShiftTouchPosition = new Vector2((focusPoint.x - ResolutionShiftTouchPosition.x) / SensitiveAreaRect.width, (focusPoint.y - ResolutionShiftTouchPosition.y) / SensitiveAreaRect.height) * 2f;
		}
		isZooming = true;
	}

	/// <summary>
	/// Clamped like value zoom, but without a focus shift; ApplyZoom moves the camera straight to
	/// movePoint.
	/// </summary>
	protected override void ZoomInPointImpl(float zoomValue, Vector2 movePoint)
	{
		toOrtho = orthoSource / zoomValue;
		if (toOrtho < orthoMin)
		{
			zoomStartValue = orthoMin;
			toOrtho = orthoMin;
		}
		else if (toOrtho > orthoMax)
		{
			zoomStartValue = orthoMax;
			toOrtho = orthoMax;
		}
		zoomMovePos = movePoint;
		isZoomingInPoint = true;
		isZooming = true;
	}

	protected override void ApplyZoom()
	{
		if (IsZooming && IsEnabled && (IsZoomingInPoint || !cachedCamera.orthographicSize.Equals(toOrtho)))
		{
			// The world position of the area's far corner is measured before and after resizing.
			// Its shift, signed against the size change and scaled by the normalized focus, moves
			// the camera toward the zoom focus.
			Vector3 cornerBefore = cachedCamera.ScreenToWorldPoint(new Vector3(SensitiveAreaRect.width, SensitiveAreaRect.height, 0f));
			cachedCamera.orthographicSize = toOrtho;
			float sizeDelta = cachedCamera.orthographicSize - orthoCurrent;
			orthoCurrent = cachedCamera.orthographicSize;
			Vector3 cornerAfter = cachedCamera.ScreenToWorldPoint(new Vector3(SensitiveAreaRect.width, SensitiveAreaRect.height, 0f));
			Vector3 cornerShift = cornerAfter - cornerBefore;
			Vector2 focusShift = new Vector2(-Mathf.Sign(sizeDelta) * Mathf.Abs(cornerShift.x) * ResolutionNormalizedShiftTouchPosition.x, -Mathf.Sign(sizeDelta) * Mathf.Abs(cornerShift.y) * ResolutionNormalizedShiftTouchPosition.y);
			// Must run after the size change and before clamping, since the allowed positions
			// depend on the visible extent.
			UpdateMoveArea();
			Vector3 position = cameraTransform.position;
			if (isZoomingInPoint)
			{
				position = zoomMovePos;
			}
			else
			{
				position += new Vector3(focusShift.x, focusShift.y, 0f) - centerOfZoomShift * sizeDelta;
			}
			ClampCameraPosition(position);
			// Example: a current size of 5 with a source of 10 gives a zoom of 200.
			currentZoom = orthoSource / orthoCurrent * 100f;
			RaiseZoomEvent(orthoCurrent, orthoSource, orthoTarget);
		}
	}

	/// <summary>
	/// moveArea holds the camera positions for which the view stays inside
	/// LeftBottomPoint..RightTopPoint. Placing the camera at the origin makes the viewport corners
	/// give the view's offsets. Example: bounds of -20..20 and a view of -5..5 give an x range of
	/// -15..15, width 30.
	/// </summary>
	public override void UpdateMoveArea()
	{
		Vector3 position = cameraTransform.position;
		cameraTransform.position = new Vector3(0f, 0f, position.z);
		Vector3 bottomLeft = cachedCamera.ViewportToWorldPoint(Vector3.zero);
		Vector3 topRight = cachedCamera.ViewportToWorldPoint(Vector3.one);
		float width = RightTopPoint.x - topRight.x - (LeftBottomPoint.x - bottomLeft.x);
		float height = RightTopPoint.y - topRight.y - (LeftBottomPoint.y - bottomLeft.y);
		moveArea = new Rect(LeftBottomPoint.x - bottomLeft.x, LeftBottomPoint.y - bottomLeft.y, width, height);
		cameraTransform.position = position;
	}

	protected override void MoveRelativeImpl(Vector2 direction)
	{
		// Movement is refused only at 100% zoom with an empty move area.
		if (IsEnabled && (!Mathf.Approximately(CurrentZoom, 100f) || !(moveArea.width <= 0.0001f) || !(moveArea.height <= 0.0001f)))
		{
			RaiseStartMoveEvent(Vector2.zero);
			if (Vector2.Distance(Vector2.zero, direction) > 1f)
			{
				lastTouchMetrics = cachedCamera.ScreenToWorldPoint(new Vector3(SensitiveAreaRect.center.x + direction.x, SensitiveAreaRect.center.y + direction.y, 0f)) - transform.position;
				isMoving = true;
			}
		}
	}

	protected override void MoveImpl(Vector2 position, bool UseSensitiveArea = true)
	{
		if (IsEnabled && (!Mathf.Approximately(CurrentZoom, 100f) || !(moveArea.width <= 0.0001f) || !(moveArea.height <= 0.0001f)))
		{
			if (UseSensitiveArea && !SensitiveAreaRect.Contains(position))
			{
				isMoveStarted = false;
				isMoving = false;
				return;
			}
			if (!isMoveStarted)
			{
				// A zero lastMovePosition counts as unset. With the sensitive area in use, a drag
				// starts only after passing the threshold from the first touch.
				if (lastMovePosition == Vector2.zero)
				{
					lastMovePosition = position;
				}
				float distance = Vector2.Distance(position, lastMovePosition);
				if (UseSensitiveArea && Mathf.Abs(distance) < zoomDistanceTreshold)
				{
					return;
				}
				lastMovePosition = position;
				isMoveStarted = true;
				RaiseStartMoveEvent(position);
			}
			if (Vector2.Distance(lastMovePosition, position) > 1f)
			{
				// The delta is the previous position minus the current one, so the camera moves
				// against the finger and the content follows it.
				Vector2 delta = lastMovePosition - position;
				lastMovePosition = position;
				if (PushPositions.Count > 0)
				{
					PushPositions.Dequeue();
				}
				PushPositions.Enqueue(delta);
				lastTouchMetrics = cachedCamera.ScreenToWorldPoint(new Vector3(SensitiveAreaRect.center.x + delta.x, SensitiveAreaRect.center.y + delta.y, 0f)) - cameraTransform.position;
				isMoving = true;
			}
		}
	}

	public override void MoveFromHint(Vector2 position)
	{
		if (IsEnabled)
		{
			MoveImpl(position, false);
			ApplyMove();
		}
	}

	protected override void ApplyMove()
	{
		if (IsMoving && IsEnabled)
		{
			ClampCameraPosition(new Vector3(cameraTransform.position.x + lastTouchMetrics.x, cameraTransform.position.y + lastTouchMetrics.y, cameraTransform.position.z));
			lastTouchMetrics = Vector2.zero;
			RaiseMoveEvent(cameraTransform.position);
		}
	}

	public override void ClampCameraPosition(Vector3 newPosition)
	{
		if (!moveArea.Contains(newPosition))
		{
			cameraTransform.position = Extensions.Round(new Vector3(Mathf.Clamp(newPosition.x, moveArea.x, moveArea.xMax), Mathf.Clamp(newPosition.y, moveArea.y, moveArea.yMax), newPosition.z), false);
		}
		else
		{
			cameraTransform.position = Extensions.Round(newPosition, false);
		}
	}

	public float GetCurrentOrthoValue()
	{
		return this[CurrentZoom];
	}

	public float GetOrthoValue(float val)
	{
		return this[val];
	}

	/// <summary>
	/// Converts a zoom percentage to an ortho size: 200 gives orthoSource/2.
	/// </summary>
	public float this[float val]
	{
		get
		{
			val = 100f / val;
			return orthoSource * val;
		}
	}

	private void OrthoCameraZoomer_OnStartMove(Vector2 pos)
	{
		if (InstancesManager.InputManager.ZoomObjectIsContains(this))
		{
			PushPositions.Clear();
			PushPositions.Enqueue(Vector2.zero);
			PushPositions.Enqueue(Vector2.zero);
			PushPositions.Enqueue(Vector2.zero);
			PushPositions.Enqueue(Vector2.zero);
			PushPositions.Enqueue(Vector2.zero);
			// Cancels any running glide; battery resources are released only if a glide held them.
			LeanTween.cancel(gameObject, leanTweenIDInertia, false);
			if (leanTweenIDInertia != -1)
			{
				InstancesManager.BatteryManager.ReleaseResources();
			}
			leanTweenIDInertia = -1;
		}
	}

	/// <summary>
	/// Takes the largest of the buffered deltas. If it passes the threshold, the delta times 2.5 is
	/// offset from screenCenter and turned into a world offset, and the camera glides there over
	/// 1.5 s with a quint ease-out. Battery resources are acquired here and released in
	/// OnInertiaFinished or on the next move start.
	/// </summary>
	private void OrthoCameraZoomer_OnStopMove(Vector2 pos)
	{
		if (InstancesManager.InputManager.ZoomObjectIsContains(this))
		{
			List<Vector2> deltas = new List<Vector2>();
			int count = PushPositions.Count;
			for (int i = 0; i < count; i++)
			{
				deltas.Add(PushPositions.Dequeue());
			}
			PushPositions.Clear();
			if (deltas.Count > 0)
			{
				deltas.Sort((Vector2 v1, Vector2 v2) => v2.magnitude.CompareTo(v1.magnitude));
			}
			if (deltas.Count > 0 && deltas[0].magnitude > zoomDistanceTreshold)
			{
				InstancesManager.BatteryManager.AcquireResources();
				Vector3 glide = deltas[0] * 2.5f + screenCenter;
				glide = cachedCamera.ScreenToWorldPoint(Extensions.Z(glide, 0f)) - cameraTransform.position;
				leanTweenIDInertia = LeanTween.value(gameObject, delegate(Vector3 val)
				{
					ClampCameraPosition(val);
					RaiseMoveEvent(cameraTransform.position);
				}, cameraTransform.position, cameraTransform.position + glide, 1.5f).setEase(LeanTweenType.easeOutQuint).setOnComplete(OnInertiaFinished)
					.uniqueId;
			}
		}
	}

	private void OnInertiaFinished()
	{
		leanTweenIDInertia = -1;
		InstancesManager.BatteryManager.ReleaseResources();
		MakePixelPerfect();
	}

	/// <summary>
	/// Only when zoom ends beyond SpringCalmVal, in the overshoot range, any running spring is
	/// cancelled and CurrentZoom is tweened back to SpringCalmVal over 0.2 s, after which ResetZoom
	/// runs.
	/// </summary>
	private void CameraZoomer_OnStopZoom(float current, float min, float max)
	{
		if (!(CurrentZoom <= SpringCalmVal))
		{
			LeanTween.cancel(gameObject, leanTweenIDSpring, false);
			leanTweenIDSpring = LeanTween.value(gameObject, delegate(float val)
			{
				CurrentZoom = val;
			}, CurrentZoom, SpringCalmVal, 0.2f).setOnComplete(ResetZoom).uniqueId;
		}
	}
}
