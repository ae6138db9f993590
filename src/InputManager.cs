/*
 * Turns each frame's touches into per-object pointer callbacks (enter, exit, down, up, drag, hold,
 * over and up-as-button) delivered through InputSink, and drives pan and pinch zoom on registered
 * CameraZoomer objects. LateUpdate calls OnUpdate, which takes one of three paths: an isolated
 * zoom path while a zoomer is zooming or moving, a UI path that only releases presses and raises
 * touch events, or full processing that raycasts every touch through the cameras of each non-UI
 * layer. Per-finger state lives in pressedObject and overedObject, mirrored by sets of the same
 * objects. currentTouchHitCamera records which camera each finger hit, so ProcessZoom can refuse
 * to pan or zoom when a finger landed on a camera without a CameraZoomer. Level loads and blocking
 * the manager clear the tracked state without sending any callbacks.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class InputManager : MonoBehaviour, ICoreManager
{
	/// <summary>
	/// Raised by CheckBackButton on the frame Escape goes down; that check runs before the
	/// BlockInputManager test, so this event still fires while input is blocked.
	/// </summary>
	public static event Action OnBackButtonPressed;
	
	/// <summary>
	/// When true, ProcessZoom skips the single-finger Move calls on zoomers; the pan and zoom
	/// resets still run.
	/// </summary>
	public bool BlockMovingZoomEvents
	{
		get { return blockMovingZoomEvents; }
		
		set { blockMovingZoomEvents = value; }
	}
	
	/// <summary>
	/// When true, OnUpdate does not divert to IsolatedZoomProcess during a zoom or move, so UI and
	/// object processing run as usual.
	/// </summary>
	public bool BlockFullProcessing
	{
		get { return blockFullProcessing; }
		
		set { blockFullProcessing = value; }
	}
	
	/// <summary>
	/// Turning this on clears every pressed and overed entry without sending exit or up callbacks;
	/// while it is on, OnUpdate returns right after the back-button check.
	/// </summary>
	public bool BlockInputManager
	{
		get { return blockInputManager; }
		
		set
		{
			if (blockInputManager != value && value == true)
			{
				ResetPressedAndOveredObjects();
			}
			blockInputManager = value; 
		}
	}
	
	/// <summary>
	/// In the editor this is the mouse position. On a device it is the first touch, cached so that
	/// with no touches the last touch position is returned, or zero before any touch.
	/// </summary>
	public Vector3 Position
	{
		get
		{
			if (Application.isEditor)
			{
				return Input.mousePosition;
			}
			else
			{
				if (Input.touchCount > 0)
				{
					LastPosition = Input.touches[0].position;
					return LastPosition;
				}
				else
				{
					return LastPosition;
				}
			}
		}
	}

	/// <summary>
	/// Latched once per frame: the first read, whether from another script or from OnUpdate, fixes
	/// the value until LateUpdate clears wasUpdated. GetIsOverUI raycasts only when
	/// UICamera.isOverUI is false, and with no touches the result is false.
	/// </summary>
	public bool IsOverUI
	{
		get
		{
			if (wasUpdated == false)
			{				
				if(Input.touchCount > 0)
				{					
					isOverUI = UICamera.isOverUI || GetIsOverUI();
				}
				else
				{
					isOverUI = false;
				}
				wasUpdated = true;
			}
			return isOverUI;
		}
	}

	public static event OnTouchStartedDelegate OnTouchStarted;
	
	public static event OnTouchEndedDelegate OnTouchEnded;
	
	#region TouchSettings
	
	/// <summary>
	/// Per-finger adjustments set by callers: offset is added to the raw touch position before
	/// raycasts and events, and a hit whose object lacks a component of type filter is skipped.
	/// Entries are removed when their finger ends or cancels, in the full and isolated zoom paths.
	/// </summary>
	public class TouchSettings
	{
		public Vector2 offset = Vector2.zero;
		
		public Type filter = null;
		
		public TouchSettings(Vector2 touchOffset, Type objectsFilter)
		{
			offset = touchOffset;
			filter = objectsFilter;
		}
	}
	
	#endregion
	
	#region Delegates
	
	/// <summary>
	/// outOfScreen is true when the end position lies within 2 pixels of a screen edge; lastObject
	/// is the object the finger was over when it lifted, or null.
	/// </summary>
	public delegate void OnTouchEndedDelegate(int fingerID, bool outOfScreen, Vector2 position, GameObject lastObject);
	public delegate void OnTouchStartedDelegate(int fingerID, Vector2 position, GameObject startedObject);
	
	#endregion
	
	#region Public
	
	[NonSerialized]
	public Dictionary<int, TouchSettings> touchesSettings = new Dictionary<int, TouchSettings>();
	
	[NonSerialized]
	public List<CameraZoomer> zoomObjects = new List<CameraZoomer>();

	#endregion
	
	#region Protected
	
	/// <summary>
	/// Set to the finger being processed inside each loop; the full path resets it to -1 after its
	/// loop, while the UI and isolated zoom paths leave it at the last finger seen.
	/// </summary>
	protected static int CurrentFingerID = -1;
	
	/// <summary>
	/// Set on a hit that passes the filter and cleared right after, to end the camera search within
	/// one layer.
	/// </summary>
	protected bool isHittedFirst;
	
	/// <summary>
	/// Set by any accepted hit for any finger and cleared only after the whole finger loop, so a
	/// hit by an earlier finger in the same frame also counts for later fingers in the exit test.
	/// </summary>
	protected bool isHittedAnything;
	
	/// <summary>
	/// Eight screen offsets of TouchRadius pixels, four along the axes and four diagonal; 0.707 is
	/// about 1/√2, so with radius 10 the diagonals are (±7.07, ±7.07), also about 10 pixels long.
	/// </summary>
	protected Vector2[] TouchDelta;
	
	/// <summary>
	/// In pixels. TouchDelta is built from it in Awake, so a later change reaches only the
	/// orthographic sphere radius.
	/// </summary>
	protected float TouchRadius = 10f;
	
	protected bool blockMovingZoomEvents;
	
	protected bool blockFullProcessing;
	
	protected bool blockInputManager;
	
	/// <summary>
	/// Holds the same objects as pressedObject; because a new press needs the object to be absent
	/// here, a second finger cannot press an object another finger already holds. overedObjectsSet
	/// works the same way for hovering.
	/// </summary>
	protected HashSet<GameObject>		pressedObjectsSet = new HashSet<GameObject>();
	
	protected HashSet<GameObject>		overedObjectsSet = new HashSet<GameObject>();
	
	protected Dictionary<int, GameObject>	pressedObject = new Dictionary<int, GameObject>();
	
	protected Dictionary<int, GameObject>	overedObject = new Dictionary<int, GameObject>();
	
	/// <summary>
	/// Cleared at the start of every unblocked OnUpdate and filled by the full path with the camera
	/// of each finger's last accepted hit; ProcessZoom reads it.
	/// </summary>
	protected Dictionary<int, Camera>	currentTouchHitCamera = new Dictionary<int, Camera>();

	#endregion
	
	#region Private
	
	/// <summary>
	/// Shared out target of the raycast helpers; it keeps the last hit found by any of them.
	/// </summary>
	private GameObject HitObject;
	
	private bool isOverUI;
	
	private Vector3 LastPosition = Vector3.zero;
	
	private RaycastHit hit = new RaycastHit();
	
	#endregion
	
	#region Core methods
	
	/// <summary>
	/// The level-loaded subscription is undone in OnDestroy.
	/// </summary>
	void Awake()
	{
		LevelsManager.OnLevelLoaded += OnLevelLoaded;	
		TouchDelta = new Vector2[] { new Vector2(TouchRadius, 0f), new Vector2(0f, TouchRadius), new Vector2(-TouchRadius, 0f), new Vector2(0f, -TouchRadius),
																	new Vector2(.707f * TouchRadius,  .707f * TouchRadius),
																	new Vector2(-.707f * TouchRadius,  .707f * TouchRadius),
																	new Vector2(-.707f * TouchRadius, -.707f * TouchRadius),
																	new Vector2( .707f * TouchRadius, -.707f * TouchRadius)
																	};
	}
	
	/// <summary>
	/// With mouse simulation off, touches no longer raise mouse events, so the mouse fallbacks in
	/// TouchHereDown and TouchHereUp react only to a real mouse.
	/// </summary>
	public bool Init()
	{
		Input.simulateMouseWithTouches = false;
		return true;
	}
	
	protected void CheckBackButton()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if(OnBackButtonPressed != null)
			{
				OnBackButtonPressed();
			}
		}
	}
	
	private bool wasUpdated;
	
	/// <summary>
	/// Runs after every Update so other scripts' IsOverUI reads and this frame's processing share
	/// one value, then clears the latch so the next frame recomputes it.
	/// </summary>
	private void LateUpdate()
	{
		OnUpdate();
		wasUpdated = false;
	}
	
	#endregion
	
	#region API
	
	/// <summary>
	/// Finds the finger currently over obj, then the finger pressing it, and returns that touch's
	/// raw position without the settings offset; falls back to the mouse position when obj is
	/// untracked or its finger is not among the current touches.
	/// </summary>
	public Vector2 GetMousePosition(GameObject obj)
	{
		if (overedObjectsSet.Contains(obj))
		{
			for (int i = 0; i < Input.touchCount; i++)
			{
				if (overedObject.ContainsKey(Input.GetTouch(i).fingerId))
				{
					if (overedObject[Input.GetTouch(i).fingerId] == obj)
					{
						return Input.GetTouch(i).position;
					}
				}
			}
		}
		
		if (pressedObjectsSet.Contains(obj))
		{
			for (int i = 0; i < Input.touchCount; i++)
			{
				if (pressedObject.ContainsKey(Input.GetTouch(i).fingerId))
				{
					if (pressedObject[Input.GetTouch(i).fingerId] == obj)
					{
						return Input.GetTouch(i).position;
					}
				}
			}
		}
		
		return Input.mousePosition;
	}
	
	/// <summary>
	/// Same search as GetMousePosition, returning the finger id, or -1 when no current touch is
	/// tracked for obj.
	/// </summary>
	public int GetObjectFingerID(GameObject obj)
	{
		if (overedObjectsSet.Contains(obj))
		{
			for (int i = 0; i < Input.touchCount; i++)
			{
				if (overedObject.ContainsKey(Input.GetTouch(i).fingerId))
				{
					if (overedObject[Input.GetTouch(i).fingerId] == obj)
					{
						return Input.GetTouch(i).fingerId;
					}
				}
			}
		}
		
		if (pressedObjectsSet.Contains(obj))
		{
			for (int i = 0; i < Input.touchCount; i++)
			{
				if (pressedObject.ContainsKey(Input.GetTouch(i).fingerId))
				{
					if (pressedObject[Input.GetTouch(i).fingerId] == obj)
					{
						return Input.GetTouch(i).fingerId;
					}
				}
			}
		}
		
		return -1;
	}
	
	public Vector2 GetFingerPosition(int fingerID)
	{
		for (int i = 0; i < Input.touchCount; i++)
		{
			if (Input.GetTouch(i).fingerId == fingerID)
			{
				return Input.GetTouch(i).position;
			}
		}
		
		return Input.mousePosition;
	}
	
	/// <summary>
	/// Adds the finger's offset; a touch at (100, 200) with offset (0, 50) gives (100, 250).
	/// Unknown fingers fall back to the mouse position.
	/// </summary>
	public Vector2 GetModifiedFingerPosition(int fingerID)
	{
		for (int i = 0; i < Input.touchCount; i++)
		{
			if (Input.GetTouch(i).fingerId == fingerID)
			{
				if (touchesSettings.ContainsKey(fingerID))
				{
					return Input.GetTouch(i).position + touchesSettings[fingerID].offset;
				}
				return Input.GetTouch(i).position;
			}
		}
		
		return Input.mousePosition;
	}
	
	/// <summary>
	/// Unlike Input.touchCount, fingers that end or cancel this frame are not counted.
	/// </summary>
	public int GetTouchCount()
	{
		int count = 0;
		for(int i = 0; i < Input.touchCount; ++i)
		{
			if(Input.GetTouch(i).phase != TouchPhase.Ended && Input.GetTouch(i).phase != TouchPhase.Canceled)
			{
				++count;
			}
		}
		return count;
	}
	
	/// <summary>
	/// Registering the same zoomer twice has no effect.
	/// </summary>
	public void ZoomObjectRegistration(CameraZoomer cz)
	{
		if (ZoomObjectIsContains(cz) == false)
		{
			zoomObjects.Add(cz);
		}
	}
	
	public void ZoomObjectRemove(CameraZoomer cz)
	{
		if (ZoomObjectIsContains(cz) == true)
		{
			zoomObjects.Remove(cz);
		}
	}
	
	public bool ZoomObjectIsContains(CameraZoomer cz)
	{
		return zoomObjects.Contains(cz);
	}
	
	/// <summary>
	/// Drops zoomers destroyed since registration; the index advances only when nothing was
	/// removed, so consecutive destroyed entries are all caught.
	/// </summary>
	protected void CleanupZoomers()
	{
		for (int i = 0; i < zoomObjects.Count; )
		{
			if (zoomObjects[i] == null)
			{
				zoomObjects.RemoveAt(i);
			}
			else
			{ 
				i++;
			}
		}
	}
	
	public void ResetMoveOfZoom(Vector2 pos)
	{
		for (int i = 0; i < zoomObjects.Count; ++i)
		{
			zoomObjects[i].ResetMove(pos);
		}
	}
	
	public void ResetZoom()
	{
		for (int i = 0; i < zoomObjects.Count; ++i)
		{
			zoomObjects[i].ResetZoom();
		}
	}
	
	/// <summary>
	/// Sends no callbacks; callers that need OnMouseUp first call ReleasePressedObjects.
	/// </summary>
	public void ResetPressedAndOveredObjects()
	{
		overedObject.Clear();
		overedObjectsSet.Clear();
		
		pressedObject.Clear();
		pressedObjectsSet.Clear();
	}
	
	public void RaiseOnTouchStarted(int fingerID, Vector2 position, GameObject startedObject)
	{
		if(OnTouchStarted != null)
		{
			OnTouchStarted(fingerID, position, startedObject);
		}
	}
	
	/// <summary>
	/// On a 1920 by 1080 screen, x = 1 or x = 1919 counts as out of screen, while x = 2 and x =
	/// 1918 do not. The test runs only when someone subscribes.
	/// </summary>
	public void RaiseOnTouchEnded(int fingerID, Vector2 position, GameObject lastObject)
	{
		if(OnTouchEnded != null)
		{
			bool outOfScreen = (position.x < 2f) || (position.x > (Screen.width - 2)) ||
							   (position.y < 2f) || (position.y > (Screen.height - 2));
			
			OnTouchEnded(fingerID, outOfScreen, position, lastObject);
		}
	}
	#endregion
	
	#region Updates
	
	/// <summary>
	/// Used while touches are over UI: no world raycasts and no hover changes, only release of
	/// presses plus touch start and end events with a null object. Finger settings are kept here.
	/// </summary>
	private void OverUIProcess()
	{
		int touchesCount = Input.touchCount;
		for (int i = 0; i < touchesCount; ++i)
		{
			Touch t = Input.GetTouch(i);
			CurrentFingerID = t.fingerId;
			
			TouchSettings settings = null;
			if (touchesSettings.ContainsKey(CurrentFingerID))
			{
				settings = touchesSettings[CurrentFingerID];
			}
			Vector2 touchPosition = t.position;
			if (settings != null)
			{
				touchPosition += settings.offset;
			}
			
			if (pressedObject.ContainsKey(CurrentFingerID))
			{
				GameObject pressed = pressedObject[CurrentFingerID];
				
				// A destroyed, inactive or collider-disabled pressed object is dropped silently,
				// without OnMouseUp.
				if (pressed == null || !pressed.activeInHierarchy || (pressed.GetComponent<Collider>() != null && !pressed.GetComponent<Collider>().enabled))
				{
					pressedObjectsSet.Remove(pressed);
					pressedObject.Remove(CurrentFingerID);
				}
				else
				if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
				{
					CallSinkMethod(pressed, InputSink.InputMethod.OnMouseUpFromIM);
					
					pressedObjectsSet.Remove(pressed);
					pressedObject.Remove(CurrentFingerID);
				}
			}
			
			if (t.phase == TouchPhase.Began)
			{
				RaiseOnTouchStarted(CurrentFingerID, touchPosition, null);
			}
			
			if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
			{
				RaiseOnTouchEnded(CurrentFingerID, touchPosition, null);
			}
		}
	}
	
	/// <summary>
	/// While over UI every touch, not only ending ones, drops its settings and raises OnTouchEnded,
	/// on each such frame.
	/// </summary>
	private void IsolatedZoomProcess()
	{
		for (int i = 0; i < Input.touchCount; ++i)
		{
			Touch t = Input.GetTouch(i);
			CurrentFingerID = t.fingerId;
			
			TouchSettings settings = null;
			if (touchesSettings.ContainsKey(CurrentFingerID))
			{
				settings = touchesSettings[CurrentFingerID];
			}
			Vector2 touchPosition = t.position;
			if (settings != null)
			{
				touchPosition += settings.offset;
			}
			
			if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled || IsOverUI)
			{
				if (touchesSettings.ContainsKey(CurrentFingerID))
				{
					touchesSettings.Remove(CurrentFingerID);
				}
			}
			
			if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled || IsOverUI)
			{
				RaiseOnTouchEnded(CurrentFingerID, touchPosition, null);
			}
		}
		
		// Over UI the gesture is cancelled: pan reset at the single finger, zoom reset, presses
		// released with OnMouseUp, then all tracking cleared.
		if (IsOverUI == false)
		{
			ProcessZoom();
		}
		else
		{
			if (Input.touchCount == 1)
			{
				ResetMoveOfZoom(Input.GetTouch(0).position);
			}
			
			ResetZoom();
			ReleasePressedObjects();
			ResetPressedAndOveredObjects();
		}
	}
	
	/// <summary>
	/// Raycasts each touch, offset applied and filter ignored, through every camera of the UI
	/// layers; the first hit returns true. Cameras with a zero culling mask render no layers and
	/// are skipped.
	/// </summary>
	private bool GetIsOverUI()
	{
		for (int i = 0; i < Input.touchCount; ++i)
		{
			Touch t = Input.GetTouch(i);
			
			TouchSettings settings = null;
			if (touchesSettings.ContainsKey(t.fingerId))
			{
				settings = touchesSettings[t.fingerId];
			}
			Vector2 touchPosition = t.position;
			if (settings != null)
			{
				touchPosition += settings.offset;
			}
			
			for (int j = 0; j < InstancesManager.SceneLayersManager.Layers.Count; ++j)
			{
				if (InstancesManager.SceneLayersManager.Layers[j].IsUI)
				{
					for (int k = 0; k < InstancesManager.SceneLayersManager.Layers[j].cameras.Count; ++k)
					{
						Camera current = InstancesManager.SceneLayersManager.Layers[j].cameras[k];
						
						if (current == null ||
							(current != null && current.cullingMask == 0))
						{
							continue;
						}
						
						if (RaysCastObject(current, touchPosition, out HitObject))
						{
							return true;
						}
					}
				}
			}
		}
		
		return false;
	}
	
	public void OnUpdate()
	{
		CheckBackButton();
		if (BlockInputManager)
		{
			return;
		}
		
		// Cleared here so ProcessZoom sees only this frame's hits; with no touches nothing refills
		// it.
		currentTouchHitCamera.Clear();

		if (Input.touchCount > 0)
		{
			if (!BlockFullProcessing)
			{
				// An ongoing zoom or move takes priority over both UI and object processing.
				if (IsZooming() || IsMovingDuringZoom())
				{
					IsolatedZoomProcess();
					return;
				}
			}
			
			if (IsOverUI)
			{
				OverUIProcess();
				return;
			}
			
			for (int i = 0; i < Input.touchCount; ++i)
			{
				Touch t = Input.GetTouch(i);
				CurrentFingerID = t.fingerId;
				
				// Destroyed objects compare equal to null in Unity; dropping their dictionary
				// entries keeps the lookups below from calling into them.
				if (overedObject.ContainsKey(CurrentFingerID) && overedObject[CurrentFingerID] == null)
				{
					overedObject.Remove(CurrentFingerID);
				}

				if (pressedObject.ContainsKey(CurrentFingerID) && pressedObject[CurrentFingerID] == null)
				{
					pressedObject.Remove(CurrentFingerID);
				}
				
				TouchSettings settings = null;
				if (touchesSettings.ContainsKey(CurrentFingerID))
				{
					settings = touchesSettings[CurrentFingerID];
				}
				Vector2 touchPosition = t.position;
				if (settings != null)
				{
					touchPosition += settings.offset;
				}
				
				GameObject startedObject = null;
				
				// Layers are searched in list order with UI layers skipped, and within a layer its
				// cameras in list order.
				for (int j = 0; j < InstancesManager.SceneLayersManager.Layers.Count; ++j)
				{
					if (InstancesManager.SceneLayersManager.Layers[j].IsUI)
					{
						continue;
					}
					
					for (int k = 0; k < InstancesManager.SceneLayersManager.Layers[j].cameras.Count; ++k)
					{
						Camera current = InstancesManager.SceneLayersManager.Layers[j].cameras[k];
						
						if (current == null ||
							(current != null && current.cullingMask == 0))
						{
							continue;
						}
						
						if (RaysCastObject(current, touchPosition, out HitObject))
						{	
							// A filtered-out hit moves on to the next camera; the same camera is
							// not searched again for an object under the hit.
							if (settings != null && settings.filter != null)
							{
								if (HitObject.GetComponent(settings.filter) == null)
								{
									continue;
								}
							}
							
							// Changing to a new object sends OnMouseExit to the old one before
							// OnMouseEnter to the new. If another finger already overs the new
							// object, this finger records nothing. When two layers both hit, the
							// later layer's object ends the frame as the overed one.
							if (t.phase == TouchPhase.Began || t.phase == TouchPhase.Moved || t.phase == TouchPhase.Stationary)
							{
								if (overedObject.ContainsKey(CurrentFingerID) && overedObject[CurrentFingerID] != HitObject)
								{
									CallSinkMethod(overedObject[CurrentFingerID], InputSink.InputMethod.OnMouseExitFromIM);
									
									overedObjectsSet.Remove(overedObject[CurrentFingerID]);
									overedObject.Remove(CurrentFingerID);
								}
								
								if (!overedObjectsSet.Contains(HitObject))
								{
									CallSinkMethod(HitObject, InputSink.InputMethod.OnMouseEnterFromIM);
									
									overedObjectsSet.Add(HitObject);
									overedObject.Add(CurrentFingerID, HitObject);
								}
							}
							
							// Presses start only on Began; a different earlier press by this
							// finger is released first, and startedObject keeps the new press for
							// OnTouchStarted.
							if (t.phase == TouchPhase.Began)
							{
								if (pressedObject.ContainsKey(CurrentFingerID) && pressedObject[CurrentFingerID] != HitObject)
								{
									CallSinkMethod(pressedObject[CurrentFingerID], InputSink.InputMethod.OnMouseUpFromIM);
									
									pressedObjectsSet.Remove(pressedObject[CurrentFingerID]);
									pressedObject.Remove(CurrentFingerID);
								}
								
								if (!pressedObjectsSet.Contains(HitObject))
								{
									CallSinkMethod(HitObject, InputSink.InputMethod.OnMouseDownFromIM);
									
									pressedObjectsSet.Add(HitObject);
									pressedObject.Add(CurrentFingerID, HitObject);

									startedObject = HitObject;
								}
							}
							
							// OnMouseOver fires only on Moved frames, not Stationary ones.
							if (t.phase == TouchPhase.Moved && overedObject.ContainsKey(CurrentFingerID) && overedObject[CurrentFingerID] == HitObject)
							{
								CallSinkMethod(overedObject[CurrentFingerID], InputSink.InputMethod.OnMouseOverFromIM);
							}
							
							// Sent only when the finger lifts over the object it pressed, before
							// the OnMouseUp sent below; a cancelled touch gets no up-as-button.
							if (t.phase == TouchPhase.Ended && pressedObject.ContainsKey(CurrentFingerID) && pressedObject[CurrentFingerID] == HitObject)
							{
								CallSinkMethod(HitObject, InputSink.InputMethod.OnMouseUpAsButtonFromIM);
							}
							
							isHittedFirst = true;
							isHittedAnything = true;
							currentTouchHitCamera[CurrentFingerID] = current;
						}
						
						// isHittedFirst is set only on a hit that passes the filter, so this stops
						// the search at the first such camera of the current layer; later layers
						// are still searched, and a later hit for the same finger replaces the
						// camera recorded in currentTouchHitCamera.
						if (isHittedFirst)
						{
							isHittedFirst = false;
							break;
						}
					}
				}
				
				GameObject lastObject = null;
				
				if (overedObject.ContainsKey(CurrentFingerID))
				{
					GameObject over = overedObject[CurrentFingerID];
					
					// Hover ends when the finger moves with no accepted hit anywhere this frame,
					// lifts, or the object is inactive or its collider disabled; a stationary
					// finger off any object keeps its hover. lastObject keeps the exited object
					// for OnTouchEnded.
					if (	
					    	(t.phase == TouchPhase.Moved && !isHittedAnything) ||
							t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled ||
							!over.activeInHierarchy || (over.GetComponent<Collider>() != null && !over.GetComponent<Collider>().enabled))
					{
						CallSinkMethod(over, InputSink.InputMethod.OnMouseExitFromIM);
						
						lastObject = over;
						
						overedObjectsSet.Remove(over);
						overedObject.Remove(CurrentFingerID);
					}
				}
				
				// A press outlives the hover: moving off the object keeps sending drag until the
				// finger lifts, then OnMouseUp.
				if (pressedObject.ContainsKey(CurrentFingerID))
				{
					GameObject pressed = pressedObject[CurrentFingerID];
				
					if (!pressed.activeInHierarchy || (pressed.GetComponent<Collider>() != null && !pressed.GetComponent<Collider>().enabled))
					{
						pressedObjectsSet.Remove(pressed);
						pressedObject.Remove(CurrentFingerID);
					}
					else
					{
						if (t.phase == TouchPhase.Stationary)
						{
							CallSinkMethod(pressed, InputSink.InputMethod.OnMouseHoldFromIM);
						}
						
						if (t.phase == TouchPhase.Moved)
						{
							CallSinkMethod(pressed, InputSink.InputMethod.OnMouseDragFromIM);
						}
						
						if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
						{
							CallSinkMethod(pressed, InputSink.InputMethod.OnMouseUpFromIM);
							
							pressedObjectsSet.Remove(pressed);
							pressedObject.Remove(CurrentFingerID);
						}
					}
				}
				
				// Dropping the settings means a later touch that reuses this finger id starts with
				// no offset or filter.
				if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
				{
					if (touchesSettings.ContainsKey(CurrentFingerID))
					{
						touchesSettings.Remove(CurrentFingerID);
					}
				}
				
				if (t.phase == TouchPhase.Began)
				{
					RaiseOnTouchStarted(CurrentFingerID, touchPosition, startedObject);
				}
				
				if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
				{
					RaiseOnTouchEnded(CurrentFingerID, touchPosition, lastObject);
				}
			}
			
			CurrentFingerID = -1;
			
			// Comparing before and after ProcessZoom spots a zoom or move that starts this frame;
			// all presses then get OnMouseUp and tracking is cleared without exit calls, and from
			// the next frame IsolatedZoomProcess takes over.
			bool wasZoomOrMove = IsZooming() || IsMovingDuringZoom();
			
			ProcessZoom();
			
			bool isZoomOrMove = IsZooming() || IsMovingDuringZoom();
			
			if (wasZoomOrMove == false && isZoomOrMove == true)
			{
				ReleasePressedObjects();
				ResetPressedAndOveredObjects();
			}
			
			isHittedAnything = false;
		}
	}
	
	/// <summary>
	/// Objects without an InputSink receive nothing.
	/// </summary>
	private void CallSinkMethod(GameObject obj, InputSink.InputMethod method)
	{
		InputSink sink = obj.InputSink();
		if (sink != null)
		{
			sink.CallMethod(method);
		}
	}
	
	public bool IsZooming()
	{
		for (int i = 0; i < zoomObjects.Count; ++i)
		{
			if (zoomObjects[i].IsZooming)
			{
				return true;
			}
		}
		
		return false;
	}
	
	public bool IsMovingDuringZoom()
	{
		for (int i = 0; i < zoomObjects.Count; ++i)
		{
			if (zoomObjects[i].IsMoving)
			{
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Does not clear the tracking; callers follow it with ResetPressedAndOveredObjects.
	/// </summary>
	protected void ReleasePressedObjects()
	{
		foreach (var pressed in pressedObjectsSet)
		{
			if (pressed == null)
			{
				continue;
			}
			CallSinkMethod(pressed, InputSink.InputMethod.OnMouseUpFromIM);
		}
	}
	
	/// <summary>
	/// Only one or two touches are handled; with three or more nothing happens. With one finger, a
	/// hit on a camera that has no CameraZoomer on itself or a parent resets the pan at the finger
	/// and stops; a finger with no recorded hit may still pan.
	/// </summary>
	protected void ProcessZoom()
	{
		if (zoomObjects.Count > 0)
		{
			if (Input.touchCount == 1)
			{
				if (currentTouchHitCamera.ContainsKey(Input.GetTouch(0).fingerId) && 
				    currentTouchHitCamera[Input.GetTouch(0).fingerId].GetComponent<CameraZoomer>() == null &&
				    currentTouchHitCamera[Input.GetTouch(0).fingerId].GetComponentInParent<CameraZoomer>() == null)
				{
					ResetMoveOfZoom(Input.GetTouch(0).position);
					return;
				}
				
				if (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(0).phase == TouchPhase.Stationary)
				{
					if (!BlockMovingZoomEvents)
					{
						for (int i = 0; i < zoomObjects.Count; ++i)
						{
							zoomObjects[i].Move(Input.GetTouch(0).position, true);
						}
					}
				}
				else
				if ((Input.GetTouch(0).phase == TouchPhase.Ended) || Input.GetTouch(0).phase == TouchPhase.Canceled)
				{
					ResetMoveOfZoom(Input.GetTouch(0).position);
				}
				
				// Any zoom still running is reset when only one finger remains.
				for (int i = 0; i < zoomObjects.Count; ++i)
				{
					if (zoomObjects[i].IsZooming)
					{
						zoomObjects[i].ResetZoom();
					}
				}
			}
			else
			if (Input.touchCount == 2)
			{
				// If either finger hit a camera without a CameraZoomer, both pan and zoom are
				// reset.
				if ((currentTouchHitCamera.ContainsKey(Input.GetTouch(0).fingerId) &&
				     currentTouchHitCamera[Input.GetTouch(0).fingerId].GetComponent<CameraZoomer>() == null &&
				     currentTouchHitCamera[Input.GetTouch(0).fingerId].GetComponentInParent<CameraZoomer>() == null) ||
				    (currentTouchHitCamera.ContainsKey(Input.GetTouch(1).fingerId) &&
				     currentTouchHitCamera[Input.GetTouch(1).fingerId].GetComponent<CameraZoomer>() == null &&
				     currentTouchHitCamera[Input.GetTouch(1).fingerId].GetComponentInParent<CameraZoomer>() == null))
				{
					ResetMoveOfZoom(Input.GetTouch(0).position);
					ResetZoom();
					return;					
				}
				
				for (int i = 0; i < zoomObjects.Count; ++i)
				{
					// When a finger lands, the pan is re-anchored at the other finger's position;
					// this runs even for zoomers whose IsEnabled is false.
					if (Input.GetTouch(0).phase == TouchPhase.Began)
					{
						zoomObjects[i].ResetMove(Input.GetTouch(1).position);
					}
					
					if (Input.GetTouch(1).phase == TouchPhase.Began)
					{
						zoomObjects[i].ResetMove(Input.GetTouch(0).position);
					}
					
					if (zoomObjects[i].IsEnabled)
					{
						if (Input.GetTouch(0).phase == TouchPhase.Stationary ||
						    Input.GetTouch(1).phase == TouchPhase.Stationary ||
						    Input.GetTouch(0).phase == TouchPhase.Moved ||
						    Input.GetTouch(1).phase == TouchPhase.Moved)
						{
							zoomObjects[i].Zoom(Input.GetTouch(0).position, Input.GetTouch(1).position);
						}
						
						int isEnded = 0;
						if (Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(0).phase == TouchPhase.Canceled)
						{
							isEnded += 1;
						}
						if (Input.GetTouch(1).phase == TouchPhase.Ended || Input.GetTouch(1).phase == TouchPhase.Canceled)
						{
							isEnded += 1;
						}
						if (isEnded > 0)
						{
							zoomObjects[i].ResetZoom();
						}
					}
				}
			}
		}
	}
	
	#endregion
	
	#region Simulations
	
	/// <summary>
	/// Returns the first object hit through the non-UI cameras at a raw screen position, with no
	/// filter, offset or callbacks.
	/// </summary>
	public GameObject SimulateTouch(Vector2 position)
	{
		for (int i = 0; i < InstancesManager.SceneLayersManager.Layers.Count; ++i)
		{
			if (InstancesManager.SceneLayersManager.Layers[i].IsUI)
			{
				continue;
			}
			
			for (int j = 0; j < InstancesManager.SceneLayersManager.Layers[i].cameras.Count; ++j)
			{
				Camera current = InstancesManager.SceneLayersManager.Layers[i].cameras[j];
				
				if (current == null ||
					(current != null && current.cullingMask == 0))
				{
					continue;
				}
				
				if (RaysCastObject(current, position, out HitObject))
				{
					return HitObject;
				}
			}
		}
		
		return null;
	}
	
	#endregion
	
	#region Callbacks
	
	/// <summary>
	/// Clears tracking without callbacks and drops zoomers destroyed with the old level.
	/// </summary>
	private void OnLevelLoaded(LevelsManager.Level loadedLevel)
	{
		ResetPressedAndOveredObjects();
		CleanupZoomers();
	}
	
	#endregion
	
	private bool RaysCastObject(Camera rayCamera, Vector2 centerPosition, out GameObject HitGameObject)
	{
		if (rayCamera.orthographic == true)
		{
			return RaysCastObjectOrtho(rayCamera, centerPosition, out HitGameObject);
		}
		else
		{
			return RaysCastObjectPersp(rayCamera, centerPosition, out HitGameObject);
		}
	}
	
	/// <summary>
	/// The centre ray reaches farClipPlane and is masked by the camera's culling mask, so only
	/// layers that camera renders can be hit. On a miss the eight TouchDelta offsets are tried in
	/// order; for a touch at (500, 300) the first retry is (510, 300), and the first hit wins.
	/// </summary>
	private bool RaysCastObjectPersp(Camera rayCamera, Vector2 centerPosition, out GameObject HitGameObject)
	{
		Ray ray = rayCamera.ScreenPointToRay(centerPosition);
		
		float distance = rayCamera.farClipPlane;
		
		HitGameObject = null;
		
		if(Physics.Raycast(ray, out hit, distance, rayCamera.cullingMask))
		{
			HitGameObject = hit.transform.gameObject;
			return true;
		}
		
		for (int i = 0; i < TouchDelta.Length; ++i)
		{
			ray = rayCamera.ScreenPointToRay(centerPosition + TouchDelta[i]);
		
			if(Physics.Raycast(ray, out hit, distance, rayCamera.cullingMask))
			{
				HitGameObject = hit.transform.gameObject;
				return true;	
			}
		}
		return false;
	}
	
	/// <summary>
	/// Points outside the viewport or giving NaN are rejected. The pixel radius, scaled by
	/// Platformer.CurRetinaScale, is converted to world units at half the far-clip depth; the
	/// sphere starts one radius behind the touch's world point and travels along world +Z, whatever
	/// the camera's rotation.
	/// </summary>
	private bool RaysCastObjectOrtho(Camera rayCamera, Vector2 centerPosition, out GameObject HitGameObject)
	{
		HitGameObject = null;
		
		Vector3 viewPoint = rayCamera.ScreenToViewportPoint(centerPosition);
		
		if (float.IsNaN(viewPoint.x) || float.IsNaN(viewPoint.y) ||
			viewPoint.x < 0f || viewPoint.x > 1f || viewPoint.y < 0f || viewPoint.y > 1f)
		{
			return false;
		}
		
		float realRad = CMHelper.returnUnitsFromPixelsInDepth(rayCamera, (TouchRadius * Platformer.CurRetinaScale), rayCamera.transform.position.z + rayCamera.farClipPlane / 2f);
		Vector3 origin = rayCamera.ScreenToWorldPoint(new Vector3(centerPosition.x, centerPosition.y, 0f));		
		origin += new Vector3(0f, 0f, -realRad);
		float      distance = rayCamera.farClipPlane;
		
		if(Physics.SphereCast(origin, realRad, Vector3.forward, out hit, distance, rayCamera.cullingMask))
		{
			HitGameObject = hit.transform.gameObject;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Casts with no layer mask and returns the hit nearest the touch on screen, or defaultObj when
	/// nothing is hit.
	/// </summary>
	private GameObject ProcessRayAll(GameObject defaultObj,
									 Camera rayCamera,
									 Ray ray,
									 float distance,
									 Vector2 centerPosition)
	{
		RaycastHit[] hitted = Physics.RaycastAll(ray, distance);
		
		GameObject closest = findClosestObject(rayCamera, hitted, centerPosition);
		if (closest != null)
		{
			return closest;
		}
		
		return defaultObj;
	}
	
	private GameObject ProcessRayAllOrtho(GameObject defaultObj,
										  Camera rayCamera,
										  Vector3 origin,
										  float radius,
										  float distance,
										  Vector2 centerPosition)
	{
		RaycastHit[] hitted = Physics.SphereCastAll(origin, radius, Vector3.forward, distance, rayCamera.cullingMask);
		
		GameObject closest = findClosestObject(rayCamera, hitted, centerPosition);
		if (closest != null)
		{
			return closest;
		}
		
		return defaultObj;
	}
	
	/// <summary>
	/// Measures the screen distance to each hit transform's pivot, not to the hit point: pivots at
	/// (100, 100) and (130, 100) with a touch at (120, 100) give 20 and 10, so the second wins.
	/// Ties keep the earlier entry; an empty array gives null.
	/// </summary>
	private GameObject findClosestObject(Camera rayCamera, RaycastHit[] hitted, Vector2 centerPosition)
	{
		float closestDist = float.MaxValue;
		
		int closestIndexInHitted = -1;
		for (int i = 0; i < hitted.Length; ++i)
		{
			Vector2 objectPos = rayCamera.WorldToScreenPoint(hitted[i].transform.position);
			float dist = (objectPos - centerPosition).magnitude;
			if (dist < closestDist)
			{
				closestDist = dist;
				
				closestIndexInHitted = i;
			}
		}
		
		if (closestIndexInHitted != -1)
		{
			return hitted[closestIndexInHitted].transform.gameObject;
		}
		
		return null;
	}
	
	/// <summary>
	/// A beginning touch counts only when it is the sole touch; otherwise the left mouse button
	/// decides.
	/// </summary>
	public bool TouchHereDown()
	{
		if(Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Began)
			return true;
			
		return Input.GetMouseButtonDown(0);
	}
	
	/// <summary>
	/// True on the frame the sole touch ends or cancels.
	/// </summary>
	public bool TouchHereUp()
	{
		if(Input.touchCount == 1)
		{
			if((Input.GetTouch(0).phase == TouchPhase.Ended) || Input.GetTouch(0).phase == TouchPhase.Canceled)
			{
				return true;
			}
		}
		
		// As in TouchHereDown, the mouse counts too, with or without touches.
		return Input.GetMouseButtonUp(0);
	}
	
	/// <summary>
	/// LevelsManager.OnLevelLoaded is static, so without this it would keep calling a destroyed
	/// manager.
	/// </summary>
	private void OnDestroy()
	{
		LevelsManager.OnLevelLoaded -= OnLevelLoaded;
	}
}
