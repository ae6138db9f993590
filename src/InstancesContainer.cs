/*
 * Holds one lazily built instance of each core manager and creates it the first time its property
 * is read. A manager is built in one of three ways: by plain construction followed by Init, as a
 * new GameObject with the component added and parented under instancesManager, or from a prefab
 * under "CoreManagers/" through LoadFromPrefab. The staged init methods only read groups of
 * properties so that those managers come into existence. Reset destroys the GameObject-based
 * managers among the ones it covers and clears their fields, so the next read rebuilds them.
 */
using UnityEngine;
using System;

public class InstancesContainer
{
    /// <summary>
    /// Parent for the manager GameObjects. The getters that create a new GameObject use its
    /// transform without a check, so it must be assigned before they run; LoadFromPrefab tolerates
    /// null.
    /// </summary>
    public GameObject instancesManager = null;

    #region Managers
    protected CoreEngine.Settings settings = null;
    protected PlayersManager playersManager = null;
    protected AudioManager audioManager = null;
    protected LocalizationManager localizationManager = null;
    protected LevelsManager levelsManager = null;
    protected InputManager inputManager = null;
    protected WindowsManager windowsManager = null;
    protected SceneLayersManager sceneLayersManager = null;
    protected AchievementsManager achievementsManager = null;
    protected SocialManager socialManager = null;
    protected ProductsManager productsManager = null;
    protected AdsManager adsManager = null;
    protected PushManager pushManager = null;
    protected BatteryManager batteryManager = null;

    public CoreEngine.Settings Settings
    {
        get
        {
            if (settings == null)
            {
                settings = GameEntry.CreateGameSettings();
            }
            return settings;
        }
    }
	
    public PlayersManager PlayersManager
    {
        get
        {
            if (playersManager == null)
            {
                playersManager = new PlayersManager();
                playersManager.Init();

                // A fresh PlayersManager with no current player gets one named "Player", so
                // CurrentPlayer can be read right after first access.
                if (playersManager.Players.CurrentPlayer == null)
                {
                    playersManager.Players.CurrentPlayer = playersManager.Players.AddPlayer("Player");
                }
            }
            return playersManager;
        }
    }
	
    public AudioManager AudioManager
    {
        get
        {
            if (audioManager == null)
            {
                audioManager = LoadFromPrefab<AudioManager>();
            }
            return audioManager;
        }
    }
	
    public LocalizationManager LocalizationManager
    {
        get
        {
            if (localizationManager == null)
            {
                localizationManager = LoadFromPrefab<LocalizationManager>();
            }
            return localizationManager;
        }
    }
	
    public LevelsManager LevelsManager
    {
        get
        {
            if (levelsManager == null)
            {
                levelsManager = LoadFromPrefab<LevelsManager>();
                // Unity's object-to-bool conversion is false when the prefab was not found.
                // SyncCurLevel runs only in play mode, because outside it the manager is the
                // prefab asset itself.
                if (levelsManager && Application.isPlaying)
                {
                    levelsManager.SyncCurLevel();
                }
            }
            return levelsManager;
        }
    }
	
    public InputManager InputManager
    {
        get
        {
            if (inputManager == null)
            {
                inputManager = (new GameObject("InputManager")).AddComponent<InputManager>();
                inputManager.transform.parent = instancesManager.transform;
                inputManager.Init();
            }
            return inputManager;
        }
    }

    public AchievementsManager AchievementsManager
    {
        get
        {
            if (achievementsManager == null)
            {
                achievementsManager = new AchievementsManager();
                achievementsManager.Init();
            }
            return achievementsManager;
        }
    }

	public WindowsManager WindowsManager
    {
        get
        {
            if (windowsManager == null)
            {
                windowsManager = new WindowsManager();
                windowsManager.Init();
            }
            return windowsManager;
        }
    }
	
    public SceneLayersManager SceneLayersManager
    {
        get
        {
            if (sceneLayersManager == null)
            {
                sceneLayersManager = new SceneLayersManager();
                sceneLayersManager.Init();
            }
            return sceneLayersManager;
        }
    }

    public SocialManager SocialManager
    {
        get
        {
            if (socialManager == null)
            {
                socialManager = (new GameObject("SocialManager")).AddComponent<SocialManager>();
                socialManager.transform.parent = instancesManager.transform;
                socialManager.Init();
            }
            return socialManager;
        }
    }

    public ProductsManager ProductsManager
    {
        get
        {
            if (productsManager == null)
            {
                // The field is typed ProductsManager, but the component added is
                // MobileProductsManager, so callers receive that subclass through the base type.
                productsManager = (new GameObject("ProductsManager")).AddComponent<MobileProductsManager>();
                productsManager.transform.parent = instancesManager.transform;
                productsManager.Init();
            }
            return productsManager;
        }
    }

    public AdsManager AdsManager
    {
        get
        {
            if (adsManager == null)
            {
                adsManager = LoadFromPrefab<AdsManager>();
            }
            return adsManager;
        }
    }

    public PushManager PushManager
    {
        get
        {
            if (pushManager == null)
            {
                pushManager = LoadFromPrefab<PushManager>();
            }
            return pushManager;
        }
    }

    public BatteryManager BatteryManager
    {
        get
        {
            if (batteryManager == null)
            {
                batteryManager = new BatteryManager();
                batteryManager.Init();
            }
            return batteryManager;
        }
    }
	#endregion

    /// <summary>
    /// Returns null when no GameObject resource exists at "CoreManagers/&lt;type name&gt;". In the
    /// editor outside play mode it returns the component on the prefab asset without instantiating;
    /// otherwise it returns the component on a new clone. Init runs and the "(Clone)" suffix is
    /// stripped only when the component implements ICoreManager, so any other component is returned
    /// uninitialized.
    /// </summary>
    protected T LoadFromPrefab<T>() where T : Component
    {
        if (Resources.Load("CoreManagers/" + typeof(T).Name, typeof(GameObject)))
        {
			Debug.Log("Loading " + typeof(T).Name);
            // realtimeSinceStartup is unaffected by time scale, so the logged figure is wall-clock
            // load time.
            float loadingTime = Time.realtimeSinceStartup;
			GameObject go = Application.isEditor && !Application.isPlaying ?   
                (GameObject)Resources.Load("CoreManagers/" + typeof(T).Name, typeof(GameObject)) : 		
                (GameObject)MonoBehaviour.Instantiate(Resources.Load("CoreManagers/" + typeof(T).Name, typeof(GameObject)));
			// Parenting is skipped outside play mode because the object there is the asset, not a
			// scene object.
			if (instancesManager != null && Application.isPlaying)
			{
                go.transform.parent = instancesManager.transform;
			}
			T instance = go.GetComponent<T>();
            var managerInstance = instance as ICoreManager;
            if (managerInstance != null)
            {
                go.name = go.name.Replace("(Clone)", string.Empty);
                managerInstance.Init();
                Debug.Log(go.name + " was loaded. Loading time: " + (Time.realtimeSinceStartup - loadingTime) + " seconds.");
            }
        
			return instance;
		}
		return null;
    }

    protected void DestroyManager(ICoreManager manager)
    {
        // Objects are destroyed only while playing; in edit mode the manager is the prefab asset
        // itself and only the reference is dropped.
        if (manager is MonoBehaviour && Application.isPlaying)
        {
            MonoBehaviour.Destroy((manager as MonoBehaviour).gameObject);
        }
    }

    /// <summary>
    /// Only the players, audio, localization, levels, input, social and products managers are
    /// handled here. Their fields are cleared, and any of them that are MonoBehaviours have their
    /// GameObjects destroyed. Settings, windows, scene layers, achievements, ads, push and battery
    /// keep their references.
    /// </summary>
    public void Reset()
    {
        DestroyManager(playersManager);
        playersManager = null;
        DestroyManager(audioManager);
        audioManager = null;
        DestroyManager(localizationManager);
        localizationManager = null;
        DestroyManager(levelsManager);
        levelsManager = null;
        DestroyManager(inputManager);
        inputManager = null;
        DestroyManager(socialManager);
        socialManager = null;
        DestroyManager(productsManager);
        productsManager = null;

        // Runs after the references are dropped, so assets used only by the destroyed managers can
        // be released.
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Assigning each property back to its own field is how a group is forced to exist; the getter
    /// has already stored the value. Core, base, full and localization groups can thus be brought
    /// up in stages.
    /// </summary>
    public void CoreInit()
    {
        inputManager = InputManager;
        sceneLayersManager = SceneLayersManager;
        windowsManager = WindowsManager;
    }

    public void BaseInit()
    {
        audioManager = AudioManager;
        levelsManager = LevelsManager;
    }

    public void FullInit()
    {
        achievementsManager = AchievementsManager;
        socialManager = SocialManager;
        productsManager = ProductsManager;
        adsManager = AdsManager;
        pushManager = PushManager;
    }

    public void LocalizationInit()
    {
        localizationManager = LocalizationManager;
    }
}
