/*
 * Static facade that gives global access to the managers held in a single InstancesContainer and
 * ties them to one persistent MonoBehaviour. The first read of Container in play mode or a build
 * finds or creates a GameObject named "InstancesManager", records it in the container and adds
 * this component. Awake then installs the log thread, removes duplicates, marks the object
 * DontDestroyOnLoad and runs CoreInit. The class also forwards Unity's update, pause and quit
 * callbacks as static events and runs delayed work on the live instance's coroutines. Its save
 * routine raises pre- and post-save events around saving the current player.
 */
using UnityEngine;
using System;
using System.Collections;

public class InstancesManager : MonoBehaviour
{
	/// <summary>
	/// Set by the first Update; OnApplicationPause ignores pauses until then.
	/// </summary>
	protected bool firstUpdate = false;
	
	private static string objName = "InstancesManager";
    protected static InstancesContainer container = null;

    public static LogThread logger = null;

    /// <summary>
    /// Assigned in Init. ExecuteMethodDelayed and ExecuteCoroutine use it, so they need Init to
    /// have run first.
    /// </summary>
    protected static InstancesManager instance = null;
    
    #region Global events
	public static event Action OnUpdate;
	public static event Action OnLateUpdate;
	public static event Action<bool> OnPause;
	public static event Action OnQuit;

    public static event Action OnPreSave;
    public static event Action OnPostSave;

	#endregion
    
    #region Managers
    public static CoreEngine.Settings Settings
    {
        get
        {
            return Container.Settings;
        }
    }
	
    public static PlayersManager PlayersManager
    {
        get
        {
            return Container.PlayersManager;
        }
    }
	
    public static AudioManager AudioManager
    {
        get
        {
            return Container.AudioManager;
        }
    }
	
    public static LocalizationManager LocalizationManager
    {
        get
        {
            return Container.LocalizationManager;
        }
    }
	
    public static LevelsManager LevelsManager
    {
        get
        {
            return Container.LevelsManager;
        }
    }
	
    public static InputManager InputManager
    {
        get
        {
            return Container.InputManager;
        }
    }

	public static WindowsManager WindowsManager
    {
        get
        {
            return Container.WindowsManager;
        }
    }
	
    public static SceneLayersManager SceneLayersManager
    {
        get
        {
            return Container.SceneLayersManager;
        }
    }

    public static AchievementsManager AchievementsManager
    {
        get
        {
            return Container.AchievementsManager;
        }
    }

    public static SocialManager SocialManager
    {
        get
        {
            return Container.SocialManager;
        }
    }

    public static ProductsManager ProductsManager
    {
        get
        {
            return Container.ProductsManager;
        }
    }

    public static AdsManager AdsManager
    {
        get
        {
            return Container.AdsManager;
        }
    }

    public static PushManager PushManager
    {
        get
        {
            return Container.PushManager;
        }
    }

    public static BatteryManager BatteryManager
    {
        get
        {
            return Container.BatteryManager;
        }
    }
	#endregion
    
    /// <summary>
    /// In the editor outside play mode only a bare container is built, with no GameObject, so its
    /// instancesManager stays null. instancesManager is assigned before AddComponent, so the Awake
    /// that AddComponent triggers sees its own object as the registered one.
    /// </summary>
    protected static InstancesContainer Container
    {
        get
        {
            if (container == null)
            {
                container = new InstancesContainer();
                if (!Application.isEditor || Application.isPlaying)
                {
                    GameObject instanceObj = GameObject.Find(objName);
                    if (instanceObj == null)
                    {
                        instanceObj = new GameObject(objName);
                    }
                    container.instancesManager = instanceObj;

                    if (instanceObj.GetComponent<InstancesManager>() == null)
                    {
                        instanceObj.AddComponent<InstancesManager>();
                    }
                }
            }
            return container;
        }

        // Only assigning null has an effect: the current container is reset and dropped. A
        // non-null value is ignored.
        set
        {
            if (container != null && value == null)
            {
                container.Reset();
                container = null;
            }
        }
    }

    /// <summary>
    /// Core managers are built first, then Init hooks the level events. Settings then learns
    /// whether the active scene's name starts with "MainScene".
    /// </summary>
    public void CoreInit()
    {
        Container.CoreInit();
        Init();
        Settings.OnCoreInit(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.StartsWith("MainScene"));
    }
    
    public static void BaseInit()
    {
        Container.BaseInit();
        Settings.OnBaseInit();
    }

    public static void FullInit()
    {
        Container.FullInit();
        Settings.OnFullInit();
    }

    public static void LocalizationInit()
    {
        Container.LocalizationInit();
    }

    /// <summary>
    /// Reading Container is what creates the container and the GameObject; the assignment back adds
    /// nothing.
    /// </summary>
    public static void CreateInstanceManager()
    {
        container = Container;
    }

    /// <summary>
    /// This writes the field, not the property, so container.Reset is not called and no manager
    /// objects are destroyed; the next access simply builds a new container.
    /// </summary>
    public static void Reset()
    {
        container = null;
    }

	public static bool Initialized = false;
    public static bool ShouldSave = true;

    public static string FirstSessionAnalyticsPrefix
    {
        get
        {
            // The key defaults to 1, so a new install reports a first session. Save writes 0, so
            // the prefix is "FirstSession:" until the first save that runs.
            bool isFirstSession = PlayerPrefs.GetInt("FirstSession", 1) == 1;
            return isFirstSession ? "FirstSession:" : string.Empty;
        }
    }
	
    private void Awake()
    {
        // Renaming first lets GameObject.Find in Container locate this object when it starts in a
        // scene before any container exists, so no second object is created.
        name = objName;
        // The logger is shared: a second copy of the manager keeps the running one.
        if (Application.isPlaying && logger == null)
        {
            logger = new LogThread();
            if (logger.StartLogging())
            {
                Application.logMessageReceived += LogCallback;
            }
        }

        // A copy whose object is not the registered one destroys itself at once and skips the rest
        // of Awake; the static logger set up above is left running.
        if(container != null && container.instancesManager != gameObject)
        {
            DestroyImmediate(gameObject);
            return;
        }
        if (Settings.useWebStorage)
        {
            gameObject.AddComponent<WebDataProcessor>().Init();
        }
        if (Settings.useSharedWebStorage)
        {
            gameObject.AddComponent<WebDataProcessor>().InitShared();
        }
        
        // Keeps the object, and therefore its coroutines and forwarded callbacks, alive across
        // scene loads.
        DontDestroyOnLoad(gameObject);

        tk2dSystem.CurrentPlatform = Platformer.CurRetinaType;

        CoreInit();
    }

    private void LogCallback(string condition, string stackTrace, LogType type)
    {
        if (logger != null)
        {
            logger.AddLogItem(condition, stackTrace, type);
        }
    }

    /// <summary>
    /// Only the first call does anything, because Initialized is static and spans instances.
    /// </summary>
    internal void Init()
    {
        if (Initialized)
            return;

        Settings.ApplyDefaults();

        Instantiate(Resources.Load<GameObject>(CoreEngineLoadableResources.Analytics));

        LevelsManager.OnLevelLoaded += OnLevelLoaded;
        LevelsManager.OnLevelEnding += OnLevelEnding;
        instance = this;
        
        Initialized = true;
    }

    private void OnLevelEnding()
    {
        CleanUp(false, true);
    }

    /// <summary>
    /// The correction is deferred to the end of the frame and runs only on non-tablet devices.
    /// </summary>
    private void OnLevelLoaded(LevelsManager.Level lev)
    {	
        if (!Platformer.IsTablet)
        {
            StartCoroutine(CorrectScene());
        }
    }
 
	private System.Collections.IEnumerator CorrectScene()
	{
        yield return new WaitForEndOfFrame();
        TextFormer.CorrectSceneLayer(true, true); 
    }

	
	private void Update()
	{
		firstUpdate = true;
		if (OnUpdate != null)
			OnUpdate();
	}
	
	private void LateUpdate()
	{
		if (OnLateUpdate != null)
			OnLateUpdate();
	}
	
    /// <summary>
    /// At level end this runs with no unloading and with tweens cancelled. Reading
    /// Container.LocalizationManager and AudioManager here creates them if absent. Social cleanup
    /// runs only when SocialManager reports Initialized.
    /// </summary>
    public static void CleanUp(bool unloadResources, bool cancelTweens)
    {
        if (cancelTweens)
        {
            LeanTween.cancelAll(false);
        }
        Container.LocalizationManager.CleanUp();
        Container.AudioManager.CleanUp();
        DynamicResourcesManager.Instance.CleanUp();
        if (SocialManager.Initialized)
        {
            Container.SocialManager.CleanUp(true);
        }

        if(unloadResources)
        {
		    UnloadResources();
        }
	}

    public static void UnloadResources()
    {
        // Collecting and waiting for finalizers first lets objects freed by finalizers stop
        // holding assets before the unload.
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
		Resources.UnloadUnusedAssets();
    }
	
	private System.Collections.IEnumerator ExecuteMethodDelayedCoroutine(float delay, Action method)
	{
		// A zero delay waits until the end of the current frame rather than for zero seconds.
		if (delay != 0)
            yield return new WaitForSeconds(delay); 
        else
            yield return new WaitForEndOfFrame();

		if(method != null)
			method();
	}

    private System.Collections.IEnumerator ExecuteMethodDelayedCoroutine(int frames, Action method)
	{
        // An int literal picks this overload: ExecuteMethodDelayed(2, m) waits two end-of-frames,
        // while 2f waits two seconds. A count of zero or less calls the method inside
        // StartCoroutine without waiting.
        while (frames > 0)
        {
            frames--;
            yield return new WaitForEndOfFrame(); 
        }

		if(method != null)
			method();
	}
	
	public static void ExecuteMethodDelayed(float delay, Action method)
	{
		instance.StartCoroutine(instance.ExecuteMethodDelayedCoroutine(delay, method));
	}

    public static void ExecuteMethodDelayed(int frames, Action method)
    {
        instance.StartCoroutine(instance.ExecuteMethodDelayedCoroutine(frames, method));
    }

    public static Coroutine ExecuteCoroutine(IEnumerator method)
    {
		return instance.StartCoroutine(method);
    }

    public static void Save()
    {
        // When saving is disabled, the events, the player save and the FirstSession flag are all
        // skipped.
        if(!ShouldSave)
        {
            return;
        }
        if (OnPreSave != null)
        {
            OnPreSave();
        }

        if (CameraZoomer.Instance != null)
        {
            CameraZoomer.Instance.Save();
        }

        PlayersManager.ForceSaveCurrentPlayer();

        if (OnPostSave != null)
        {
            OnPostSave();
        }
        PlayerPrefs.SetInt("FirstSession", 0);
    }

    private void OnApplicationPause(bool pause)
    {
        if(!firstUpdate)
        {
            return;
        }
        if (OnPause != null)
        {
            OnPause(pause);
        }
        // The log is flushed both on pause and on resume; a save happens only on pause.
        if(logger != null)
        {
            logger.Flush();
        }
        if (pause)
        {
            Save();
        }
    }
		
	private void OnApplicationQuit()
	{
		// OnQuit fires before the final save, and the logger stops last so that messages logged
		// during the save are still captured.
		if (OnQuit != null)
			OnQuit();
        Save();
        if (logger != null)
        {
            logger.StopLogging();
            logger = null;
        }
	}

    public static bool ApplicationIsExiting = false;
    public static void Quit()
    {
		// The flag is set before Application.Quit, so code that runs during shutdown can see that
		// the exit was requested here.
		ApplicationIsExiting = true;
        Application.Quit();
    }
}
