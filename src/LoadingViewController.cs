/*
 * Loading screen that LevelsManager uses for faded transitions. ShowLoading picks a progress panel
 * and raises OnLoadingStartShown. A subclass calls OnShown when its show finishes, which hands
 * levelToLoad to OnLoadingWasShown, and calls OnHidden after HideLoading, which raises
 * OnLoadingWasHidden. Orientation stays locked from ShowLoading until OnHidden, and HideLoading is
 * empty here, so the visuals are left to subclasses.
 */
using UnityEngine;

public class LoadingViewController : MonoBehaviourEx
{
    /// <summary>
    /// Overwritten with LevelsManager.fadingTime when the screen is wired up.
    /// </summary>
    [System.NonSerialized]
    public float ShowTime = WindowsManager.WindowShowHideTime;
    
    public event OnLoadingWasShownDelegate OnLoadingWasShown;
    public delegate void OnLoadingWasShownDelegate(LevelsManager.Level levelToLoad);

    public event OnLoadingStartShownDelegate OnLoadingStartShown;
    public delegate void OnLoadingStartShownDelegate();
    
    public event OnLoadingWasHiddenDelegate OnLoadingWasHidden;
    public delegate void OnLoadingWasHiddenDelegate();
    protected float loadingProgress = 0f;
    
    /// <summary>
    /// The setter mirrors the value into the active panel's bar once one has been chosen.
    /// </summary>
    public float LoadingProgress
    {
        get { return loadingProgress; }
        set
        {
            loadingProgress = value;
            if (progressBar != null)
                progressBar.value = loadingProgress;
        }
    }

    [System.NonSerialized]
    public int curProgress = -1;
    public LoadingDescription[] progresses;

    /// <summary>
    /// Null until ApplyProgress finds a match, or when the index is past the end of the array.
    /// </summary>
    public LoadingDescription CurDescription
    {
        get
        {
            if (curProgress != -1 && curProgress < progresses.Length)
                return progresses[curProgress];
            return null;
        }
    }
    
    protected UIProgressBar progressBar;

    /// <summary>
    /// Calls the orientation handler once so the layout matches the current orientation from the
    /// start.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        gameObject.transform.root.name = "Loading";
        cachedPanel = UIPanel;
        WindowsManager.OnDeviceOrientationChanged += WindowsManager_OnDeviceOrientationChanged;
        WindowsManager_OnDeviceOrientationChanged();
    }

    /// <summary>
    /// Shows only the panels of the given type; if several match, the last one's bar and index are
    /// kept. With no match, curProgress is -1 and progressBar keeps its earlier value.
    /// </summary>
    protected virtual void ApplyProgress(LoadingDescription.LoadingScreenType type)
    {
        this.curProgress = -1;
        for (int i = 0; i < this.progresses.Length; i++)
        {
            if (progresses[i].loadingType == type)
            {
                this.progresses[i].gameObject.SetActive(true);
                this.progressBar = this.progresses[i].progressBar;
                this.curProgress = i;
            }
            else
            {
                this.progresses[i].gameObject.SetActive(false);
            }
        }
    }

    [System.NonSerialized] public LevelsManager.Level levelToLoad;

    protected virtual void WindowsManager_OnDeviceOrientationChanged() { }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        WindowsManager.OnDeviceOrientationChanged -= WindowsManager_OnDeviceOrientationChanged;
    }

    protected UIPanel cachedPanel;

    /// <summary>
    /// A current level with id 0 selects the first-start panel.
    /// </summary>
    public virtual void ShowLoading(LevelsManager.Level lvlToLoad)
    {
        if (InstancesManager.LevelsManager.CurLevel != null && InstancesManager.LevelsManager.CurLevel.id == 0)
            ApplyProgress(LoadingDescription.LoadingScreenType.MainInitialization);
        else
            ApplyProgress(LoadingDescription.LoadingScreenType.StandardLevelLoading);

        LoadingProgress = 0;
        this.levelToLoad = lvlToLoad;
        StartShow();
        InstancesManager.WindowsManager.LockOrientation();
    }

    protected virtual void StartShow()
    {
        if (isVisible)
            return;
        
        if (OnLoadingStartShown != null)
            OnLoadingStartShown();
    }

    protected bool isVisible = false;

    /// <summary>
    /// levelToLoad is cleared after the event so a later show cannot reuse it.
    /// </summary>
    protected virtual void OnShown()
    {
        isVisible = true;
        if (OnLoadingWasShown != null)
            OnLoadingWasShown(levelToLoad);
        levelToLoad = null;
    }

    public virtual void HideLoading()
    {
    }

    protected virtual void OnHidden()
    {
        isVisible = false;
        InstancesManager.WindowsManager.UnlockOrientation();
        if (OnLoadingWasHidden != null)
            OnLoadingWasHidden();
    }
}
