/*
 * Builds and tracks UI windows whose prefab can differ by screen orientation. Prefabs load from
 * resource paths built from group, an optional platform folder, name and an orientation suffix.
 * Each window type gets one WindowPrefab entry that caches its prefabs and numbers its live
 * instances. CreateWindow and PreloadWindow reuse a hidden preloaded instance or instantiate under
 * the UI root. Depth and close events keep visibleViews sorted top first for back button handling.
 * When polling detects a new orientation, the UI root is rescaled and views built for the other
 * layout are rebuilt. Init must run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;

public class WindowsManager : ICoreManager
{
	#region Enums
	
	/// <summary>
	/// Screen orientation.
	/// </summary>
	public enum DeviceScreenOrientation
	{
		/// <summary>
		/// Also the orientation of a prefab whose name ends with neither suffix; such a prefab
		/// serves as the fallback for every orientation.
		/// </summary>
		Unknown,
		
		/// <summary>
		/// Horizontal screen orientation, landscape.
		/// </summary>
		Landscape,
		
		/// <summary>
		/// Vertical screen orientation, portrait.
		/// </summary>
		Portrait
	};
	
	#endregion
	
	#region Delegates

	/// <summary>
	/// Current device orientation will be changed.
	/// </summary>
	public static event Action<DeviceScreenOrientation> OnDeviceOrientationWillBeChanged;
	
	/// <summary>
	/// Device orientation changed.
	/// </summary>
	public static event Action OnDeviceOrientationChanged;
	
	#endregion
	
	#region Constants
	
	/// <summary>
	/// The name of the prefab landscape layout suffix.
	/// </summary>
	protected const string LandscapeLayoutPostfix = "_l";
	
	/// <summary>
	/// The name of the prefab portrait layout suffix.
	/// </summary>
	protected const string PortraitLayoutPostfix = "_p";
	
	/// <summary>
	/// Overwritten from the settings in Init.
	/// </summary>
	public static float WindowShowHideTime = 0.5f;
	
	#endregion
	
	#region Sub-types
	
	/// <summary>
	/// Cache for one window type: at most one prefab per orientation key, and its instances keyed
	/// by small integer ids.
	/// </summary>
	public class WindowPrefab
	{
		public Dictionary<DeviceScreenOrientation, GameObject> prefab = new Dictionary<DeviceScreenOrientation, GameObject>();
		
		protected Dictionary<int, ViewController> Windows = new Dictionary<int, ViewController>();
		
		public WindowPrefab(GameObject data, DeviceScreenOrientation orientation)
		{
			prefab.Add(orientation, data);
		}
		
		public WindowPrefab(GameObject data, ViewController firstWnd, DeviceScreenOrientation orientation) : this(data, orientation)
		{
			firstWnd.ID = 0;
			Windows.Add(firstWnd.ID, firstWnd);
		}
		
		/// <summary>
		/// Takes the lowest free id, so ids freed by RemoveWnd are reused: with ids 0 and 2 taken,
		/// the new window gets 1.
		/// </summary>
		public void AddWnd(ViewController wnd)
		{
			int index = 0;
			while (Windows.ContainsKey(index))
				index++;
			wnd.ID = index;
			Windows.Add(wnd.ID, wnd);
		}
		
		public ViewController GetWnd(int id)
		{
			return Windows.ContainsKey(id) ? Windows[id] : null;
		}
		
		/// <summary>
		/// Entries of destroyed views compare equal to null and are skipped; with onlyActive, only
		/// windows active in the hierarchy are returned.
		/// </summary>
		public List<ViewController> GetWnds(bool onlyActive)
		{
			List<ViewController> result = new List<ViewController>();
			foreach (KeyValuePair<int, ViewController> v in Windows)
				if (v.Value != null)
					if (onlyActive && v.Value.gameObject.activeInHierarchy || !onlyActive)
						result.Add(v.Value);
			
			return result;
		}
		
		/// <summary>
		/// An Unknown prefab counts as a match for any orientation.
		/// </summary>
		public bool ContainsOrientedPrefab(DeviceScreenOrientation orientation)
		{
			return prefab.ContainsKey(orientation) || prefab.ContainsKey(DeviceScreenOrientation.Unknown);
		}
		
		public GameObject GetPrefab(DeviceScreenOrientation orientation)
		{
			if (prefab.ContainsKey(orientation)) return prefab[orientation];
			if (prefab.ContainsKey(DeviceScreenOrientation.Unknown)) return prefab[DeviceScreenOrientation.Unknown];
			return null;
		}
		
		/// <summary>
		/// Does nothing once the orientation or the Unknown fallback is covered, so the first
		/// prefab stored for a key stays.
		/// </summary>
		public void AddPrefab(GameObject obj, DeviceScreenOrientation orientation)
		{
			if (!ContainsOrientedPrefab(orientation)) prefab.Add(orientation, obj);
		}
		
		/// <summary>
		/// Without includeInactive only self-active windows count, so hidden preloaded instances do
		/// not.
		/// </summary>
		public bool HaveWindows(bool includeInactive = false)
		{
			if (includeInactive) return Windows.Count != 0;
			
			var res = 0;
			foreach (var wnd in Windows.Values)
				if (wnd.gameObject.activeSelf) res++;
			return res > 0;
		}
		
		/// <summary>
		/// The break leaves the loop right after the removal, before the enumerator moves on over
		/// the changed dictionary.
		/// </summary>
		public void RemoveWnd(ViewController wnd)
		{
			foreach (var v in Windows)
				if (v.Key == wnd.ID) {
					Windows.Remove(v.Key);
					break;
				}
		}
		
		public void RemoveWnd(int id)
		{
			Windows.Remove(id);
		}
		
		/// <summary>
		/// Only hidden windows still flagged IsPreloaded qualify; CreateWindow clears that flag on
		/// the one it takes.
		/// </summary>
		public ViewController GetFirstNonActive()
		{
			foreach (var wnd in Windows.Values)
				if (!wnd.gameObject.activeSelf && wnd.IsPreloaded)
					return wnd;
			return null;
		}
		
		public void CleanUp()
		{
			// Keys are collected first because removing entries while enumerating the dictionary
			// would throw.
			List<int> keysToRemove = new List<int>();
			foreach (var v in Windows)
				if (v.Value == null)
					keysToRemove.Add(v.Key);
			for (int i = 0; i < keysToRemove.Count; i++)
				Windows.Remove(keysToRemove[i]);
		}
	}

	#endregion
	
	#region Privates
	
	/// <summary>
	/// All loaded prefabs info.
	/// </summary>
	protected Dictionary<string, WindowPrefab> loadedPrefabs = new Dictionary<string, WindowPrefab>();
	
	/// <summary>
	/// Views which are visible now.
	/// </summary>
	protected List<ViewController> visibleViews = new List<ViewController>();
	
	/// <summary>
	/// UI width in pixels.
	/// </summary>
	protected int uiWidth;

	/// <summary>
	/// UI height in pixels.
	/// </summary>
	protected int uiHeight;

	/// <summary>
	/// Root object for all the views.
	/// </summary>
	protected GameObject uiRoot;

	/// <summary>
	/// Current device orientation.
	/// </summary>
	protected DeviceScreenOrientation currentOrientation;
	
	/// <summary>
	/// Can we lock orientation?
	/// </summary>
	protected bool orientationCanBeLocked = true;
	
	/// <summary>
	/// Screen.autorotateToLandscapeLeft value.
	/// </summary>
	protected bool autorotateToLandscapeLeft = true;
	
	/// <summary>
	/// Screen.autorotateToLandscapeRight value.
	/// </summary>
	protected bool autorotateToLandscapeRight = true;
	
	/// <summary>
	/// Screen.autorotateToPortrait value.
	/// </summary>
	protected bool autorotateToPortrait = true;
	
	/// <summary>
	/// Screen.autorotateToPortraitUpsideDown value.
	/// </summary>
	protected bool autorotateToPortraitUpsideDown = true;
	
	/// <summary>
	/// Device current orientation.
	/// </summary>
	private DeviceScreenOrientation current = DeviceScreenOrientation.Landscape;

	
	#endregion

	/// <summary>
	/// Raised by CreateWindow after a view is set up and deactivated, just before it is returned.
	/// </summary>
	public event Action<ViewController> OnWindowCreated;
	#region Properties
	
	/// <summary>
	/// All loaded prefabs.
	/// </summary>
	public Dictionary<string, WindowPrefab> LoadedPrefabs
	{
		get
		{
			return loadedPrefabs;
		}
	}
	
	/// <summary>
	/// Gets the visible views.
	/// </summary>
	public List<ViewController> VisibleViews
	{
		get
		{
			return visibleViews;
		}
	}
	
	/// <summary>
	/// Gets the UI root.
	/// </summary>
	public UIRoot UIRoot
	{
		get
		{
			// Null until CreateGUIRoot has instantiated the root; SetUpUIRoot and InstantiateView
			// use it without a null check.
			return uiRoot != null ? uiRoot.GetComponent<UIRoot>() : null;
		}
	}
	
	/// <summary>
	/// Current device orientation.
	/// </summary>
	public DeviceScreenOrientation CurrentOrientation
	{
		get
		{
			return currentOrientation;
		}
	}

	#endregion
	
	#region Static
	
	/// <summary>
	/// Returns unique view name. Same for all the instances of one view.
	/// </summary>
	/// <param name="info">View description.</param>
	/// <returns>String view name.</returns>
	public static string GetFullWindowTypeName(IWindowStarter info)
	{
		// The key into loadedPrefabs: group "Menu" and name "Main" give "Menu_Main".
		// GetWindow(uniqueID) expects this key, then '!' and an id.
		return info.GetGroup() + "_" + info.GetName();
	}
	
	/// <summary>
	/// Gets the window orientation.
	/// </summary>
	/// <returns>The window orientation.</returns>
	/// <param name="wnd">Window.</param>
	public static DeviceScreenOrientation GetWindowOrientation(GameObject wnd)
	{
		// Orientation is read from the object's name: "Main_l" is Landscape, "Main_p" is Portrait,
		// and any other name is Unknown.
		if (wnd.name.EndsWith(LandscapeLayoutPostfix))
			return DeviceScreenOrientation.Landscape;
		else if (wnd.name.EndsWith(PortraitLayoutPostfix))
			return DeviceScreenOrientation.Portrait;
		return DeviceScreenOrientation.Unknown;
	}

	#endregion

	#region Initialization
	
	/// <summary>
	/// Initialize.
	/// </summary>
	public bool Init()
	{
		LevelsManager.OnLevelEnding += OnLevelEnding;
		LevelsManager.OnLevelLoaded += OnLevelLoaded;
		InputManager.OnBackButtonPressed += OnBackButtonPressed;
		
		WindowShowHideTime = InstancesManager.Settings.windowShowHideTime;

		// Starting autorotation flags are kept so UnlockOrientation can put them back after
		// LockOrientation.
		autorotateToLandscapeLeft = UnityEngine.Screen.autorotateToLandscapeLeft;
		autorotateToLandscapeRight = UnityEngine.Screen.autorotateToLandscapeRight;
		autorotateToPortrait = UnityEngine.Screen.autorotateToPortrait;
		autorotateToPortraitUpsideDown = UnityEngine.Screen.autorotateToPortraitUpsideDown;

		// currentOrientation starts as Unknown, so this first call only adopts the screen's
		// orientation, with no events and no layout change.
		OnLateUpdate();
		
		// With blockOrientation nothing is polled and LockOrientation and UnlockOrientation do
		// nothing. With blockOrientationOn43, CheckScreenAspect decides. Otherwise the orientation
		// is checked on every late update.
		if (!InstancesManager.Settings.blockOrientation) // No constant orientation change
		{
			if (InstancesManager.Settings.blockOrientationOn43)
				CheckScreenAspect();
			else
				InstancesManager.OnLateUpdate += OnLateUpdate;
		}
		else
			orientationCanBeLocked = false;

		// CreateGUIRoot calls SetUpUIRoot, which needs currentOrientation set by the call above.
		CreateGUIRoot();
		ViewController.PreloadResources();

		return true;
	}
	
	/// <summary>
	/// We should instantly update it.
	/// </summary>
	private void OnLateUpdate()
	{
		// A square screen, width equal to height, counts as Portrait.
		current = (Screen.width > Screen.height) ? DeviceScreenOrientation.Landscape : DeviceScreenOrientation.Portrait;
		
		if (CurrentOrientation == DeviceScreenOrientation.Unknown) 
			currentOrientation = current;
		
		if (CurrentOrientation != current)
		{
			// Listeners of the will-change event get the new value while CurrentOrientation still
			// holds the old one.
			if (OnDeviceOrientationWillBeChanged != null)
				OnDeviceOrientationWillBeChanged(current);
			currentOrientation = current;
			ChangeLayout();
			
			// The changed event is deferred by a coroutine, so it comes after ChangeLayout has
			// rebuilt the views.
			InstancesManager.ExecuteCoroutine(RaiseChangedEvent());
		}
	}

	private IEnumerator RaiseChangedEvent()
	{
		// Waits until the end of the current frame before notifying listeners.
		yield return new WaitForEndOfFrame();
		if (OnDeviceOrientationChanged != null)
			OnDeviceOrientationChanged();
	}
	
	/// <summary>
	/// Sets up the UI root.
	/// </summary>
	private void SetUpUIRoot()
	{
		// When orientation is blocked, the root keeps the scaling it was loaded with.
		if (InstancesManager.Settings.blockOrientation)
			return;
		
		UIRoot.scalingStyle = UIRoot.Scaling.Constrained;
		
		// uiWidth and uiHeight are applied as-is in Portrait and swapped in Landscape: 768 by 1024
		// becomes 1024 by 768. Unknown leaves the manual sizes unchanged.
		switch (CurrentOrientation)
		{
			case DeviceScreenOrientation.Portrait:
					UIRoot.manualWidth = uiWidth;
					UIRoot.manualHeight = uiHeight;
				break;
			case DeviceScreenOrientation.Landscape:
					UIRoot.manualWidth = uiHeight;
					UIRoot.manualHeight = uiWidth;
				break;
		}
		
		UIRoot.fitHeight = true;
		UIRoot.fitWidth = false;
		UIRoot.UpdateScale(true);
	}
	#endregion
	
	#region Orientation
	
	/// <summary>
	/// Tweak UI for new orientation.
	/// </summary>
	private void ChangeLayout()
	{
		Debug.Log("Orientation changed to " + CurrentOrientation);
		SetUpUIRoot();
		
		// visibleViews is rebuilt from current state before any view is destroyed, so the kept
		// views and their panels are read from live windows.
		RefreshVisibleViews();
		
		List<ViewController> viewsToRemove = new List<ViewController>();
		List<KeyValuePair<ViewController, string>> viewsToCopy = new List<KeyValuePair<ViewController, string>>();
		
		// Create new layout view, destroy old and make them persistent
		foreach (var prefab in LoadedPrefabs.Values)
		{
			// HaveWindows(true) also counts hidden preloaded instances, so those are rebuilt for
			// the new layout too.
			if (!prefab.HaveWindows(true)) continue;
			var wnds = prefab.GetWnds(false);
			for (int i = 0; i < wnds.Count; i++)
			{
				var view = wnds[i];
				// Views from an orientation-neutral prefab fit both layouts and are kept.
				if (view.Layout == DeviceScreenOrientation.Unknown) continue;
				if (view.Layout != CurrentOrientation)
					viewsToRemove.Add(view);
			}
		}
		
		// Panel depths of the kept visible views are saved here and written back at the end, after
		// the rebuilt views have been shown.
		Dictionary<UIPanel, int> panelDepths = new Dictionary<UIPanel, int>();
		
		for (int i = 0; i < VisibleViews.Count; i++)
		{
			if (viewsToRemove.Contains(VisibleViews[i])) continue;
			
			UIPanel[] panels = VisibleViews[i].GetComponentsInChildren<UIPanel>(true);
			for (int j = 0; j < panels.Length; j++)
				panelDepths.Add(panels[j], panels[j].depth);
		}
		
		// Depths are read before the loop destroys any view; depths[i] stays paired with
		// viewsToRemove[i].
		int[] depths = new int[viewsToRemove.Count];
		for (int ind = 0; ind < viewsToRemove.Count; ind++)
			depths[ind] = viewsToRemove[ind].Depth;
		
		for (int i = 0; i < viewsToRemove.Count; i++)
		{
			ViewController view = viewsToRemove[i];
			
			string parentName = string.Empty;
			// The parent is kept as its UniqueID rather than a reference because it may itself be
			// destroyed and rebuilt in this loop; parents are looked up again only after every
			// view exists.
			if (view.Parent != null)
				parentName = view.Parent.UniqueID;
			
			var visible = view.gameObject.activeInHierarchy;
			
			var info = view.TypeInfo;
			var transientData = view.GetTransientData();
			view.DestroyWindow(true);
			
			ViewController newView = null;
			
			if (visible)
			{
				// A visible view is recreated with its transient data and shown at once, and its
				// main panel gets the old view's depth.
				newView = CreateWindow(info, transientData).View;
				newView.ShowImmediate();
				panelDepths.Add(newView.CachedPanel, depths[i]);
			}
			else
			{
				// A hidden view becomes a preloaded copy; PreloadWindow also gives null when a
				// hidden preloaded instance of the type already exists.
				newView = PreloadWindow(info, CurrentOrientation);
			}
			// No hidden copy is made when one for this orientation is there already.
			if (newView != null)
				viewsToCopy.Add(new KeyValuePair<ViewController, string>(newView, parentName));
		}
		
		for (int i = 0; i < viewsToCopy.Count; i++)
			viewsToCopy[i].Key.Parent = GetWindow(viewsToCopy[i].Value);
		
		// Panels destroyed in the meantime compare equal to null and are skipped.
		foreach (var pd in panelDepths)
			if (pd.Key != null)
				pd.Key.depth = pd.Value;
		// The rebuilt windows took their old depths back, so the back button's order is sorted again.
		SortWindows();
	}
	
	#endregion
	
	/// <summary>
	/// Walks visibleViews from the top depth down. The first view that processes the back button
	/// takes it, acting only when fully Visible. A view that needs an input block stops the walk,
	/// so views below it never get the press. Ignored while a level is loading.
	/// </summary>
	protected void OnBackButtonPressed()
	{
		if (LevelsManager.levelLoadingState != LevelsManager.LoadingState.Idle)
			return;
		
		for (int i = 0; i < visibleViews.Count; i++)
		{
			var wnd = visibleViews[i];
			if (wnd.ProcessBackButton)
			{
				if (wnd.State == ViewController.WindowState.Visible)
					((IBackButtonProcessor)wnd).OnBackButton();
				break;
			}
			if (wnd.InputBlockNeeded)
				break;
		}
	}
	
	#region GUIManager
	
	/// <summary>
	/// Inits the GUI root.
	/// </summary>
	protected void CreateGUIRoot()
	{
		GameObject guiRoot = CoreEngineLoadableResources.Load<GameObject>(CoreEngineLoadableResources.GUI_UIRoot);
		
		if (guiRoot != null)
		{
			uiRoot = GameObject.Instantiate(guiRoot);
			// The clone suffix is stripped so the name matches the resource name.
			uiRoot.name = uiRoot.name.Replace("(Clone)", string.Empty);
			// The root persists across scene loads, and so do the views instantiated under it.
			GameObject.DontDestroyOnLoad(UIRoot);
		}
		
		guiRoot = CoreEngineLoadableResources.Load<GameObject>(CoreEngineLoadableResources.GUI_EffectsLayer);
		
		if (guiRoot != null)
		{
			GameObject effectsLayer = GameObject.Instantiate(guiRoot);
			effectsLayer.name = effectsLayer.name.Replace("(Clone)", string.Empty);
			GameObject.DontDestroyOnLoad(effectsLayer);
		}
		
		// The manual sizes of the loaded root become the base sizes; this needs the root resource
		// to have loaded, as UIRoot is read without a check.
		uiWidth = UIRoot.manualWidth;
		uiHeight = UIRoot.manualHeight;
		SetUpUIRoot();
	}
	
	#endregion

	#region Blocking and Unblocking
	/// <summary>
	/// On a 4:3 screen, allows only the two landscape rotations, fixes currentOrientation to
	/// Landscape and turns locking off, with no polling. On other screens, allows all four
	/// rotations and starts polling every late update.
	/// </summary>
	public void CheckScreenAspect()
	{
		if (Extensions.IsScreen43())
		{
			UnityEngine.Screen.autorotateToLandscapeLeft = true;
			UnityEngine.Screen.autorotateToLandscapeRight = true;
			UnityEngine.Screen.autorotateToPortrait = false;
			UnityEngine.Screen.autorotateToPortraitUpsideDown = false;
			currentOrientation = DeviceScreenOrientation.Landscape;
			orientationCanBeLocked = false;
			UnityEngine.Screen.orientation = ScreenOrientation.AutoRotation;
		}
		else // Old stuff
		{
			UnityEngine.Screen.autorotateToLandscapeLeft = true;
			UnityEngine.Screen.autorotateToLandscapeRight = true;
			UnityEngine.Screen.autorotateToPortrait = true;
			UnityEngine.Screen.autorotateToPortraitUpsideDown = true;
			InstancesManager.OnLateUpdate += OnLateUpdate;
		}
	}
	#endregion

	#region Loading
	
	/// <summary>
	/// Returns path of the prefab for the specified view.
	/// </summary>
	/// <param name="info">View description.</param>
	/// <param name="platform">Is platform specific.</param>
	/// <param name="layout">Is layout specific.</param>
	/// <returns>The window prefab path.</returns>
	public string GetWindowPrefabPath(IWindowStarter info, bool platform, bool layout)
	{
		return GetWindowPrefabPath(info, platform, layout, CurrentOrientation);
	}
	
	public string GetWindowPrefabPath(IWindowStarter info, bool platform, bool layout, DeviceScreenOrientation orientation)
	{
		// Group "Menu", name "Main", with platform and layout in Landscape, gives "GUI/Menu/" +
		// the build platform folder + "/Main_l".
		return "GUI/" + info.GetGroup() + "/" + (platform ? Platformer.CurBuildPlatform + "/" : string.Empty) + info.GetName() + (layout ? GetLayoutPostfix(orientation) : string.Empty);
	}
	
	/// <summary>
	/// Returns the current orientation file name suffix.
	/// </summary>
	/// <returns>Current layout postfix.</returns>
	public string GetCurrentLayoutPostfix()
	{
		return GetLayoutPostfix(CurrentOrientation);
	}
	
	public string GetLayoutPostfix(DeviceScreenOrientation orientation)
	{
		if (orientation == DeviceScreenOrientation.Landscape)
			return LandscapeLayoutPostfix;
		
		if (orientation == DeviceScreenOrientation.Portrait)
			return PortraitLayoutPostfix;
		
		return string.Empty;
	}
	
	/// <summary>
	/// Loads window prefab.
	/// </summary>
	/// <returns>Window prefab.</returns>
	/// <param name="starter">Info about view.</param>
	public GameObject LoadWindowPrefabSafe(IWindowStarter starter)
	{
		return LoadWindowPrefabSafe(starter, CurrentOrientation);
	}
	
	/// <summary>
	/// Tries the most specific path first: platform and layout, platform only, layout only, then
	/// the plain path. Null means none loaded. A plain hit has no suffix, so its orientation reads
	/// as Unknown.
	/// </summary>
	public GameObject LoadWindowPrefabSafe(IWindowStarter starter, DeviceScreenOrientation orientation)
	{
		GameObject clone = CoreEngineLoadableResources.Load<GameObject>(GetWindowPrefabPath(starter, true, true, orientation));
		if (clone == null)
			clone = CoreEngineLoadableResources.Load<GameObject>(GetWindowPrefabPath(starter, true, false, orientation));
		if (clone == null)
			clone = CoreEngineLoadableResources.Load<GameObject>(GetWindowPrefabPath(starter, false, true, orientation));
		if (clone == null)
			clone = CoreEngineLoadableResources.Load<GameObject>(GetWindowPrefabPath(starter, false, false, orientation));
		return clone;
	}
	
	/// <summary>
	/// Instantiates view into the scene, with defaults values.
	/// </summary>
	/// <returns>The window.</returns>
	/// <param name="parent">Parent view.</param>
	/// <param name="starter">Info.</param>
	/// <param name="transientData">Transient data.</param>
	public ViewControllerReference<ViewController> CreateWindow(ViewController parent, 
		IWindowStarter starter, ViewController.ViewTransientData transientData = null)
	{
		return CreateWindow<ViewController>(parent, starter, transientData);
	}

	/// <summary>
	/// Spawns window without parent. Parent should be assigned manually.
	/// </summary>
	/// <param name="starter">Starter.</param>
	/// <param name="transientData">Transient data.</param>
	public ViewControllerReference<ViewController> CreateWindow(IWindowStarter starter, ViewController.ViewTransientData transientData = null)
	{
		return CreateWindow<ViewController>(null, starter, transientData);
	}
	
	/// <summary>
	/// Instantiates view into the scene, with defaults values.
	/// </summary>
	/// <returns>The window.</returns>
	/// <param name="starter">Info.</param>
	/// <param name="transientData">Transient data.</param>
	/// <typeparam name="T">The 1st type parameter.</typeparam>
	public ViewControllerReference<T> CreateWindow<T>(IWindowStarter starter, ViewController.ViewTransientData transientData = null) where T : ViewController
	{
		return CreateWindow<T>(null, starter, transientData);
	}
	
	private ViewController InstantiateView(GameObject prefab)
	{
		// The view is parented under the UI root without keeping world position, and its scale is
		// reset to one.
		var instance = GameObject.Instantiate(prefab, UIRoot.transform, false);
		// Stripping "(Clone)" keeps the orientation suffix at the end of the name for
		// GetWindowOrientation.
		instance.name = instance.name.Replace("(Clone)", string.Empty);
		instance.transform.localScale = Vector3.one;
		return instance.ViewController();
	}
	
	public ViewController PreloadWindow(IWindowStarter starter)
	{
		return PreloadWindow(starter, CurrentOrientation);
	}
	
	/// <summary>
	/// Instantiates nothing and returns null when a prefab for the orientation is already cached
	/// (an Unknown one counts), when no resource loads, or when a hidden preloaded instance already
	/// exists. Otherwise adds one hidden instance flagged as preloaded.
	/// </summary>
	public ViewController PreloadWindow(IWindowStarter starter, DeviceScreenOrientation orientation)
	{
		WindowPrefab prefab = null;
		
		string windowName = GetFullWindowTypeName(starter);
		
		if (LoadedPrefabs.ContainsKey(windowName) && LoadedPrefabs[windowName].ContainsOrientedPrefab(orientation)) return null;
		
		var loadedPrefab = LoadWindowPrefabSafe(starter, orientation);
		
		if (loadedPrefab != null)
		{
			// The loaded prefab's own suffix decides the key, so a plain fallback is stored under
			// Unknown and from then on serves every orientation.
			orientation = GetWindowOrientation(loadedPrefab);
			if (loadedPrefabs.ContainsKey(windowName))
			{
				prefab = loadedPrefabs[windowName];
				prefab.AddPrefab(loadedPrefab, orientation);
			}
			else
			{
				prefab = new WindowPrefab(loadedPrefab, orientation);
				loadedPrefabs.Add(windowName, prefab);
			}
		}
		
		if (prefab != null)
		{
			var wnd = prefab.GetFirstNonActive();
			if (wnd != null) return null;
			
			ViewController result = InstantiateView(prefab.GetPrefab(orientation));
			result.TypeInfo = starter;
			result.IsPreloaded = true;
			result.Layout = GetWindowOrientation(result.gameObject);
			result.gameObject.SetActive(false);
			
			loadedPrefabs[windowName].AddWnd(result);
			return result;
		}
		return null;
	}

	/// <summary>
	/// Spawns window without parent. Parent should be assigned manually.
	/// </summary>
	/// <param name="starter">Info.</param>
	/// <param name="transientData">Transient data.</param>
	/// <typeparam name="T">The 1st type parameter.</typeparam>
	public ViewControllerReference<T> CreateWindow<T>(ViewController parent, IWindowStarter starter, ViewController.ViewTransientData transientData = null) where T : ViewController
	{
		WindowPrefab prefab = null;
		
		string windowName = GetFullWindowTypeName(starter);
		
		if (LoadedPrefabs.ContainsKey(windowName))
			prefab = LoadedPrefabs[windowName];
		
		// A prefab is loaded only when none covers the current orientation; a cached Unknown
		// prefab counts as cover.
		if (prefab == null || prefab != null && !prefab.ContainsOrientedPrefab(CurrentOrientation))
		{
			var loadedPrefab = LoadWindowPrefabSafe(starter, CurrentOrientation);
			if (loadedPrefab != null)
			{
				var orientation = GetWindowOrientation(loadedPrefab);
				if (prefab == null)
				{
					prefab = new WindowPrefab(loadedPrefab, orientation);
					loadedPrefabs.Add(windowName, prefab);
				}
				else if (prefab != null && !prefab.ContainsOrientedPrefab(CurrentOrientation))
					prefab.AddPrefab(loadedPrefab, orientation);
			}
		}
		
		if (prefab != null)
		{
			ViewController result = null;
			// A hidden preloaded instance is reused when one exists; otherwise a new one is
			// instantiated and given the lowest free id.
			ViewController wnd = prefab.GetFirstNonActive();
			if (wnd != null)			
			{
				result = wnd;
				result.IsPreloaded = false;
				result.gameObject.SetActive(true);
			}
			else
			{
				result = InstantiateView(prefab.GetPrefab(CurrentOrientation));
				loadedPrefabs[windowName].AddWnd(result);
			}
			
			if (result != null)
			{
				result.TypeInfo = starter;
				starter.SetupModels(result);
				result.Parent = parent;
				result.Layout = GetWindowOrientation(result.gameObject);
				result.InitTransiented(transientData);
				// Views are handed out inactive; showing them is left to the caller, as
				// ChangeLayout does with ShowImmediate.
				result.gameObject.SetActive(false);
				
				// Depth changes put the view into visibleViews and re-sort it; closing removes it.
				result.OnDepthChanged += OnWindowDepthChanged;
				result.OnWindowClosed += OnWindowClosed;
				if (OnWindowCreated != null)
					OnWindowCreated(result);
				
				// The as cast gives null when the view is not a T, and the reference is built from
				// that null.
				return new ViewControllerReference<T>(result as T);
			}
		}
		
		// Reached when no prefab is cached and none could be loaded.
		return null;
	}
	
	/// <summary>
	/// Window was closed or destroyed.
	/// </summary>
	/// <param name="obj">Сontroller.</param>
	private void OnWindowClosed(ViewController obj)
	{
		// RemoveAll drops every entry of obj, including duplicates.
		visibleViews.RemoveAll(v => v == obj);
		SortWindows();
	}

	/// <summary>
	/// Windows locations were changed. Resort visibleViews.
	/// </summary>
	/// <param name="obj">Сontroller.</param>
	private void OnWindowDepthChanged(ViewController obj)
	{
		// Outside RefreshVisibleViews, this is how a view enters visibleViews.
		if (!visibleViews.Contains(obj))
			visibleViews.Add(obj);
		SortWindows();
	}
	
	private static int CompareViews(ViewController view1, ViewController view2)
	{
		// The arguments are swapped so the sort is descending: depths 3, 10, 5 sort to 10, 5, 3,
		// putting the top window first.
		return view2.Depth.CompareTo(view1.Depth);
	}
	
	protected void SortWindows()
	{
		visibleViews.Sort(new Comparison<ViewController>(CompareViews));
	}
	
	protected void RefreshVisibleViews()
	{
		// Rebuilt from scratch with windows that are active in the hierarchy and Showing or
		// Visible, then sorted.
		visibleViews.Clear();
		foreach (KeyValuePair<string, WindowPrefab> p in LoadedPrefabs)
		{
			List<ViewController> list = p.Value.GetWnds(true);
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i].State == ViewController.WindowState.Showing || 
				    list[i].State == ViewController.WindowState.Visible)
				{
					visibleViews.Add(list[i]);
				}
			}
		}
		SortWindows();
	}
	#endregion

	#region Items Access
	/// <summary>
	/// Gets one instance of view by it's type name and spawn order.
	/// </summary>
	/// <returns>The window.</returns>
	/// <param name="typeName">Type name.</param>
	/// <param name="id">Spawn order.</param>
	public ViewControllerReference<ViewController> GetWindowReference(string typeName, int id)
	{
		ViewController result = GetWindow(typeName, id);
		return result != null ? new ViewControllerReference<ViewController>(result) : null;
	}
	
	public ViewController GetWindow(string typeName, int id)
	{
		return LoadedPrefabs.ContainsKey(typeName) ? LoadedPrefabs[typeName].GetWnd(id) : null;
	}

	/// <param name="uniqueID">Type name and id, doesn't matter if window view exists.</param>
	public ViewController GetWindow(string uniqueID)
	{
		// Expects "typeName!id": "Menu_Main!2" looks up id 2 of Menu_Main. Any other number of '!'
		// parts gives null, and a non-numeric id makes int.Parse throw FormatException.
		var parts = uniqueID.Split('!');
		if (parts.Length != 2) return null;
		int id = int.Parse(parts[1]);
		
		return GetWindow(parts[0], id);
	}
	
	public List<ViewController> GetAllWindows(string typeName)
	{
		// An unknown type name gives null, not an empty list.
		return LoadedPrefabs.ContainsKey(typeName) ? LoadedPrefabs[typeName].GetWnds(false) : null;
	}
	
	public bool HaveWindows(string typeName)
	{
		return LoadedPrefabs.ContainsKey(typeName) ? LoadedPrefabs[typeName].HaveWindows(false) : false;
	}

	/// <summary>
	/// Gets all active windows.
	/// </summary>
	/// <returns>Active windows.</returns>
	public List<ViewController> GetAllWindows()
	{
		// GetWnds(false) also returns inactive and preloaded windows; the Contains check keeps
		// each view once.
		var result = new List<ViewController>();
		foreach (var pair in LoadedPrefabs)
		{
			var wnds = pair.Value.GetWnds(false);
			foreach (var w in wnds)
				if (!result.Contains(w))
					result.Add(w);
		}
		return result;
	}
	#endregion

	#region Removal
	/// <summary>
	/// Removes window permanently.
	/// </summary>
	/// <param name="wnd">Window.</param>
	public void RemoveWindow(ViewController wnd)
	{
		// Removes the window from visibleViews and from its type's table. When no self-active
		// window of that type is left, the whole entry, with its cached prefabs and any hidden
		// instances, leaves loadedPrefabs, so the next CreateWindow loads the prefab again.
		string wndType = GetFullWindowTypeName(wnd.TypeInfo);
		OnWindowClosed(wnd);
		
		if (LoadedPrefabs.ContainsKey(wndType))
		{
			var prefab = LoadedPrefabs[wndType];
			prefab.RemoveWnd(wnd);
			if (!prefab.HaveWindows())
				LoadedPrefabs.Remove(wndType);
		}
	}
	#endregion
	
	#region Orientation
	/// <summary>
	/// Limits autorotation to the two rotations of the current orientation. Does nothing when
	/// locking is off, and leaves the flags as they are while the orientation is Unknown.
	/// </summary>
	public void LockOrientation()
	{
		if (!orientationCanBeLocked) return;
		
		switch (CurrentOrientation)
		{
			case DeviceScreenOrientation.Landscape:
					UnityEngine.Screen.autorotateToLandscapeLeft = true;
					UnityEngine.Screen.autorotateToLandscapeRight = true;
					UnityEngine.Screen.autorotateToPortrait = false;
					UnityEngine.Screen.autorotateToPortraitUpsideDown = false;
				break;
			case DeviceScreenOrientation.Portrait:
					UnityEngine.Screen.autorotateToLandscapeLeft = false;
					UnityEngine.Screen.autorotateToLandscapeRight = false;
					UnityEngine.Screen.autorotateToPortrait = true;
					UnityEngine.Screen.autorotateToPortraitUpsideDown = true;
				break;
		}
	}
	
	public void UnlockOrientation()
	{
		// Restores the flags saved in Init; does nothing when locking is off.
		if (!orientationCanBeLocked) return;
		
		UnityEngine.Screen.autorotateToLandscapeLeft = autorotateToLandscapeLeft;
		UnityEngine.Screen.autorotateToLandscapeRight = autorotateToLandscapeRight;
		UnityEngine.Screen.autorotateToPortrait = autorotateToPortrait;
		UnityEngine.Screen.autorotateToPortraitUpsideDown = autorotateToPortraitUpsideDown;
		UnityEngine.Screen.orientation = ScreenOrientation.AutoRotation; // To fire OnDeviceOrientationChanged Event
	}
	#endregion
	
	/// <summary>
	/// Windows cleanup.
	/// </summary>
	private void ClearDestroyedWindows()
	{
		// Drops entries of destroyed views from the table of every window type.
		foreach (var pair in LoadedPrefabs)
			pair.Value.CleanUp();
	}
	
	#region Events
	/// <summary>
	/// Current level stopped.
	/// </summary>
	private void OnLevelEnding()
	{
		// Only the visible list is cleared; windows stay in loadedPrefabs, and OnLevelLoaded
		// rebuilds the list from those still active.
		visibleViews.Clear();
	}
	
	/// <summary>
	/// New level loaded.
	/// </summary>
	private void OnLevelLoaded(LevelsManager.Level loadedLevel)
	{
		RefreshVisibleViews();
	}
	#endregion
}
