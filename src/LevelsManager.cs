/*
 * Keeps a graph of levels joined by named ways, plus groups whose ways apply to all their member
 * levels, and drives scene loading through that graph. A faded transition runs GoByWay, the
 * loading screen's show (OnFadingComplete, then LoadLevelCoroutine), LoadLevel, OnSceneLoaded,
 * LevelWasFullyLoaded, HideFadingCoroutine and finally OnFadingWasHidden, raising the static
 * events along that path. The static isLevelLoading, isFading and levelLoadingState flags are
 * shared by all instances and block new LoadLevel transitions until the chain returns to Idle.
 * Level ids double as keys for ways and groups, so id changes go through RemoveLevel and
 * DecreaseLevelId.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Linq;
using UnityEngine.Events;

public class LevelsManager : MonoBehaviour, ICoreManager
{
    /// <summary>
    /// Ids of the previous and current level, with -1 meaning none; LoadLevel updates both, and
    /// SyncCurLevel sets the current one from the active scene's build index.
    /// </summary>
    protected int prevLevelID = -1;
    protected int curLevelID = -1;
    /// <summary>
    /// Setters ignore any level not held in Levels; getters resolve the stored id through GetLevel
    /// and yield null when nothing matches.
    /// </summary>
    public LevelsManager.Level CurLevel {
        get => GetLevel(curLevelID);
        set {
            if (Levels.Contains(value)) {
                curLevelID = value.id;
            }
        }
    }

    public LevelsManager.Level PrevLevel {
        get => GetLevel(prevLevelID);
        set {
            if (Levels.Contains(value)) {
                prevLevelID = value.id;
            }
        }
    }
    /// <summary>
    /// Serialized graph data: levels are matched by id or name, and groups hold level ids rather
    /// than references.
    /// </summary>
    public List<LevelsManager.Level> Levels = new List<LevelsManager.Level>();
    public List<LevelsManager.Group> Groups = new List<LevelsManager.Group>();
    /// <summary>
    /// When on, LoadLevel transitions go through the loading screen; GoByWay switches it off for
    /// good if no loading screen can be obtained. fadingTime is passed to the loading screen and to
    /// the audio playlists.
    /// </summary>
    public bool useFading = true;
    public float fadingTime = 0.5f;

    public LevelsManager()
    {
    }

    /// <summary>
    /// Static, so subscribers need no manager reference. The two Blocking events are awaited: after
    /// raising one, the manager polls every frame until the event has no handlers, so a handler
    /// signals it is done by unsubscribing itself.
    /// </summary>
    public static event Action OnLevelEnding;
    public static event System.Action<LevelsManager.Level> OnLevelLoaded;
    public static event Action OnLevelLoadedAndFadeWasHidden;
    public static event Action OnLevelStartEnding;
    public static event Action OnPreloadLevelBlocking;
    public static event System.Action<LevelsManager.Level> OnLevelLoadedBlocking;

    /// <summary>
    /// Only resets the shared fading flag; isLevelLoading and levelLoadingState keep their values.
    /// </summary>
    public virtual bool Init()
    {
        isFading = false;
        return true;
    }

    /// <summary>
    /// Also resets the id counters, so ids handed out afterwards start again at 0.
    /// </summary>
    public void Clear()
    {
        Levels.Clear();
        Groups.Clear();
        curWayID = 0;
        curGroupID = 0;
    }

    /// <summary>
    /// Linear search in which the first level with the id wins, so a duplicate id hides later
    /// entries.
    /// </summary>
    public LevelsManager.Level GetLevel(int id)
    {
        for (int index = 0; index < Levels.Count; ++index)
        {
            if (Levels[index].id == id)
                return Levels[index];
        }
        return null;
    }

    /// <summary>
    /// Compares against GetName(), the text after the last '/', so a level stored as "World/Forest"
    /// matches "Forest" but not "World/Forest".
    /// </summary>
    public LevelsManager.Level GetLevel(string levelName)
    {
        for (int index = 0; index < Levels.Count; ++index)
        {
            if (Levels[index].GetName() == levelName)
                return Levels[index];
        }
        return null;
    }
    
    /// <summary>
    /// Level ways are searched before group ways, and the first id match is returned.
    /// </summary>
    public LevelsManager.Way GetWay(int id)
    {
        for (int index = 0; index < Levels.Count; ++index)
        {
            for (int index2 = 0; index2 < Levels[index].Ways.Count; ++index2)
            {
                if (Levels[index].Ways[index2].id == id)
                    return Levels[index].Ways[index2];
            }
        }
        for (int index = 0; index < Groups.Count; ++index)
        {
            if (Groups[index].ContainsWay(id))
                return Groups[index].GetWay(id);
        }
        return null;
    }

    /// <summary>
    /// Same search order as GetWay(int), but by name; names need not be unique, so the first level
    /// in list order that has the name wins.
    /// </summary>
    public LevelsManager.Way GetWayGlobal(string wayName)
    {
        for (int index = 0; index < Levels.Count; ++index)
        {
            for (int index2 = 0; index2 < Levels[index].Ways.Count; ++index2)
            {
                if (Levels[index].Ways[index2].name == wayName)
                    return Levels[index].Ways[index2];
            }
        }
        for (int index = 0; index < Groups.Count; ++index)
        {
            if (Groups[index].ContainsWay(wayName))
                return Groups[index].GetWay(wayName);
        }
        return null;
    }

    /// <summary>
    /// Returns null when no current level is set.
    /// </summary>
    public LevelsManager.Way GetWayFromCurrentLevel(string wayName)
    {
        return this.GetWay(this.CurLevel, wayName);
    }

    /// <summary>
    /// The level's own ways take precedence; after them, the ways of each group containing the
    /// level's id are tried in group order.
    /// </summary>
    public LevelsManager.Way GetWay(LevelsManager.Level fromLevel, string wayName)
    {
        if (fromLevel == null)
            return null;
        for (int index = 0; index < fromLevel.Ways.Count; ++index)
        {
            LevelsManager.Way way = fromLevel.Ways[index];
             if (way.name == wayName)
                return fromLevel.Ways[index];
        }
        for (int index = 0; index < Groups.Count; ++index)
        {
            if (Groups[index].Levels.Contains(fromLevel.id))
            {
                LevelsManager.Way way = Groups[index].GetWay(wayName);
                if (way != null)
                    return way;
            }
        }
        return null;
    }

    /// <summary>
    /// Ids are kept dense: removing a level clears the level and group way targets that pointed at it to -1 and
    /// shifts every higher id down by one. For example, after removing id 2 from 0..4, ids 3 and 4
    /// become 2 and 3.
    /// </summary>
    public void RemoveLevel(int id)
    {
        LevelsManager.Level level = GetLevel(id);
        if (level == null)
            return;
        // Level ways aimed at the removed level lose their target before it leaves the list,
        // because afterwards GetLevel could no longer match them.
        for (int index1 = 0; index1 < this.Levels.Count; ++index1)
        {
            for (int index2 = 0; index2 < this.Levels[index1].Ways.Count; ++index2)
            {
                if (this.GetLevel(this.Levels[index1].Ways[index2].levelID) == level)
                    this.Levels[index1].Ways[index2].levelID = -1;
            }
        }
        // Each group drops the id from its membership and clears group ways aimed at it.
        for (int index = 0; index < Groups.Count; ++index)
        {
            if (Groups[index].Levels.Contains(level.id))
                Groups[index].Levels.Remove(level.id);
            for (int index2 = 0; index2 < Groups[index].Ways.Count; ++index2)
            {
                if (Groups[index].Ways[index2].levelID == level.id)
                    Groups[index].Ways[index2].levelID = -1;
            }
        }
        this.Levels.Remove(level);
        // Each remaining level with a higher id is shifted by DecreaseLevelId, which also rewrites
        // the ways and group entries that pointed at it.
        for (int index = 0; index < this.Levels.Count; ++index)
        {
            if (this.Levels[index].id > id)
                this.DecreaseLevelId(this.Levels[index]);
        }
    }

    /// <summary>
    /// Moves one level's id down by one and keeps references consistent. Way targets are matched
    /// through GetLevel while lev.id still has its old value, which is why lev.id is decremented
    /// last. Example: with lev.id 4, ways with levelID 4 and group entries 4 become 3.
    /// </summary>
    public void DecreaseLevelId(LevelsManager.Level lev)
    {
        for (int index1 = 0; index1 < this.Levels.Count; ++index1)
        {
            for (int index2 = 0; index2 < this.Levels[index1].Ways.Count; ++index2)
            {
                if (this.GetLevel(this.Levels[index1].Ways[index2].levelID) == lev)
                    --this.Levels[index1].Ways[index2].levelID;
            }
        }
        for (int index = 0; index < Groups.Count; ++index)
        {
            if (Groups[index].Levels.Contains(lev.id))
                --Groups[index].Levels[IndexFinder.FindIndex<int>(Groups[index].Levels, lev.id)];
            for (int index2 = 0; index2 < Groups[index].Ways.Count; ++index2)
            {
                if (Groups[index].Ways[index2].levelID == lev.id)
                    --Groups[index].Ways[index2].levelID;
            }
        }
        --lev.id;
    }

    /// <summary>
    /// Removes the first way with the id, searching level ways and then group ways, and stops after
    /// one removal.
    /// </summary>
    public void RemoveWay(int id)
    {
        for (int index1 = 0; index1 < this.Levels.Count; ++index1)
        {
            for (int index2 = 0; index2 < this.Levels[index1].Ways.Count; ++index2)
            {
                if (this.Levels[index1].Ways[index2].id == id)
                {
                    this.Levels[index1].Ways.RemoveAt(index2);
                    return;
                }
            }
        }
        for (int index = 0; index < Groups.Count; ++index)
        {
            if (Groups[index].ContainsWay(id))
            {
                Groups[index].Ways.Remove(Groups[index].GetWay(id));
                break;
            }
        }
    }
    /// <summary>
    /// Counters behind GenerateWayID and GenerateGroupID, serialized so ids keep rising across
    /// saves; each call returns the current value and then increments it, e.g. 5, then 6.
    /// </summary>
    [SerializeField]
    protected int curWayID;
    public int GenerateWayID()
    {
        return this.curWayID++;
    }
    [SerializeField]
    protected int curGroupID;
    public int GenerateGroupID()
    {
        return this.curGroupID++;
    }

    /// <summary>
    /// Builds parallel arrays for editor popups. With addEmpty, an "Empty"/-1 entry takes slot 0
    /// and the levels shift by one: two levels give names ["Empty", a, b] and ids [-1, idA, idB].
    /// Names here are the full stored names, not GetName().
    /// </summary>
    public void GetLevelsNames(bool addEmpty, out string[] names, out int[] ids)
    {
        names = new string[this.Levels.Count + (addEmpty ? 1 : 0)];
        ids = new int[this.Levels.Count + (addEmpty ? 1 : 0)];
        if (addEmpty)
        {
            names[0] = "Empty";
            ids[0] = -1;
        }
        for (int index = addEmpty ? 1 : 0; index < this.Levels.Count + (addEmpty ? 1 : 0); ++index)
        {
            names[index] = this.Levels[index - (addEmpty ? 1 : 0)].name;
            ids[index] = this.Levels[index - (addEmpty ? 1 : 0)].id;
        }
    }

    /// <summary>
    /// Takes the last piece after splitting on spaces and slashes, so an entry "2 World/Forest"
    /// resolves to "Forest", and then matches that against GetName().
    /// </summary>
    public LevelsManager.Level GetLevelForEditor(string nameFromList)
    {
        string lastSegment = nameFromList.Split(' ', '/').Last();
        for (int index = 0; index < Levels.Count; ++index)
        {
            if (Levels[index].GetName() == lastSegment)
                return Levels[index];
        }
        return null;
    }

    /// <summary>
    /// Treats the active scene's build index as the level id, so it relies on ids matching build
    /// indices. In the editor, when play starts from a scene other than index 0, the coroutine
    /// finishes the load chain by hand after two frames, so the flags return to Idle and
    /// OnLevelLoadedAndFadeWasHidden fires.
    /// </summary>
    public void SyncCurLevel()
    {
        curLevelID = SceneManager.GetActiveScene().buildIndex;
        InstancesManager.AudioManager.PreparePlaylistForNextLevel(curLevelID, useFading, fadingTime);
        if (Application.isEditor && curLevelID != 0)
            StartCoroutine(SyncCoroutine());
    }

    private IEnumerator SyncCoroutine()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        OnFadingWasHidden();
    }

    /// <summary>
    /// Starts from the level with id 0; does nothing if no such level exists.
    /// </summary>
    public void StartGame()
    {
        LevelsManager.Level level = GetLevel(0);
        if (level == null)
            return;
        LoadLevel(level);
    }

    /// <summary>
    /// Performs the physical load. prevLevelID is updated only when the target differs, so a reload
    /// keeps the earlier previous level for #GoBack#. OnSceneLoaded is subscribed here and removes
    /// itself once the matching scene arrives.
    /// </summary>
    public void LoadLevel(LevelsManager.Level lev)
    {
        if (lev == null)
            return;
        if (!isLevelLoading)
        {
            isLevelLoading = true;
        }
        if (InstancesManager.logger != null)
            InstancesManager.logger.AddLogItem("Loading level: " + lev.name, "LoadLevel", LogType.Log);
        // The snapshot taken here is diffed in LevelWasFullyLoaded once the new scene is up.
        Profiling.TakeSnapshot();
        if (OnLevelEnding != null)
            OnLevelEnding();
        levelLoadingState = LevelsManager.LoadingState.LevelPhysicallyLoading;
        SceneManager.sceneLoaded += OnSceneLoaded;
        loadingOp = SceneManager.LoadSceneAsync(lev.GetName());
        if (curLevelID != lev.id)
            prevLevelID = curLevelID;
        curLevelID = lev.id;
    }

    /// <summary>
    /// Additive and synchronous; it leaves curLevelID, the loading flags and the events untouched.
    /// </summary>
    public void AddLevel(LevelsManager.Level lev)
    {
        if (lev == null)
            return;
        SceneManager.LoadScene(lev.GetName(), LoadSceneMode.Additive);
    }

    public bool ReloadLevel()
    {
        return GoByWay(ReloadLevelName);
    }

    /// <summary>
    /// Reserved way names that GoByWay(Level, string) handles itself instead of looking them up.
    /// </summary>
    public const string PreviousLevelName = "#GoBack#";
    public const string ReloadLevelName = "#ReloadCurrent#";

    public bool GoByWay(string wayName)
    {
        LevelsManager.Level level = GetLevel(curLevelID);
        if (level != null)
            return GoByWay(level, wayName);
        return false;
    }

    /// <summary>
    /// Builds a throwaway way named "&lt;current&gt;_To_&lt;destination&gt;", so no such way needs
    /// to exist in the graph, and the active scene name stands in when there is no current level.
    /// Returns false when already at the destination or when the destination name is unknown; the
    /// way id is drawn from GenerateWayID before that second check.
    /// </summary>
    public bool GoTo(string nameOfDistination)
    {
        string curLevelName = CurLevel == null ? SceneManager.GetActiveScene().name : CurLevel.GetName();
        
        if (curLevelName.Equals(nameOfDistination))
            return false;
        
        string wayName = curLevelName + "_To_" + nameOfDistination;
        var way = new Way(wayName, GenerateWayID())
        {
            levelLoadType = LoadType.LoadLevel
        };
        LevelsManager.Level level = GetLevel(nameOfDistination);
        if (level == null)
            return false;
        way.levelID = level.id;
        return this.GoByWay(way);

    }

    /// <summary>
    /// Returns immediately with waitValue, which holds the result of the last delayed call to
    /// finish; this call's own result is stored only after the wait, when WaitGoByWay runs.
    /// </summary>
    public bool GoByWay(string wayName, float timeWait)
    {
        StartCoroutine(WaitGoByWay(wayName, timeWait));
        return waitValue;
    }

    private IEnumerator WaitGoByWay(string wayName, float seconds)
    {
        yield return new WaitForSeconds(seconds);
        waitValue = GoByWay(wayName);
    }

    private bool waitValue;

    /// <summary>
    /// Only LoadLevel ways are blocked while isLevelLoading is set; AddLevel ways load additively
    /// at any time. With fading, the load is deferred: ShowLoading eventually triggers
    /// OnFadingComplete, which runs LoadLevelCoroutine. Returns false for an unknown target level
    /// or for LoadType.None.
    /// </summary>
    public bool GoByWay(LevelsManager.Way way)
    {
        if (way == null)
            return false;
        LevelsManager.Level level = GetLevel(way.levelID);
        if (level != null)
        {
            switch (way.levelLoadType)
            {
                case LevelsManager.LoadType.LoadLevel:
                    if (isLevelLoading)
                        return false;
                    levelLoadingState = LevelsManager.LoadingState.LevelWillBeLoaded;
                    isLevelLoading = true;
                    if (useFading)
                    {
                        // While a fade is already running, no new fade or load is started here.
                        if (!isFading)
                        {
                            if (fadeCover == null)
                                InitFade();
                            if (fadeCover == null)
                            {
                                useFading = false;
                                LoadLevel(level);
                            }
                            else
                            {
                                fadeCover.ShowLoading(level);
                                isFading = true;
                            }
                        }
                    }
                    else
                    {
                        LoadLevel(level);
                    }
                    // Audio receives the target id early so the playlist can be prepared during
                    // the fade.
                    InstancesManager.AudioManager.PreparePlaylistForNextLevel(level.id, useFading, fadingTime);
                    return true;
                case LevelsManager.LoadType.AddLevel:
                    AddLevel(level);
                    return true;
                case LevelsManager.LoadType.None:
                    return false;
            }
        }
        return false;
    }

    /// <summary>
    /// The reserved names override any way found by name: #GoBack# with prevLevelID 3 builds a
    /// LoadLevel way to level 3, while with prevLevelID -1 the normal lookup result is used.
    /// </summary>
    public bool GoByWay(LevelsManager.Level fromLevel, string wayName)
    {
        LevelsManager.Way way = GetWay(fromLevel, wayName);
        if (wayName == PreviousLevelName && prevLevelID != -1)
            way = new Way() {levelLoadType = LoadType.LoadLevel, levelID = prevLevelID};
        if (wayName == ReloadLevelName && curLevelID != -1)
            way = new Way() {levelLoadType = LoadType.LoadLevel, levelID = curLevelID};
        if (way != null)
            return GoByWay(way);
        return false;
    }

    [NonSerialized] public LoadingViewController fadeCover;

    /// <summary>
    /// Takes the loading screen from settings and wires its three events to this manager; called on
    /// the first faded transition that finds no screen.
    /// </summary>
    private void InitFade()
    {
        this.fadeCover = InstancesManager.Settings.GetLoadingScreen();

        if (fadeCover != null)
        {
            this.fadeCover.ShowTime = fadingTime;
            this.fadeCover.OnLoadingWasShown += OnFadingComplete;
            this.fadeCover.OnLoadingWasHidden += OnFadingWasHidden;
            this.fadeCover.OnLoadingStartShown += OnFadingStart;
        }
    }

    private void OnFadingComplete(Level levelToLoad)
    {
        StartCoroutine(LoadLevelCoroutine(levelToLoad));
    }
    
    private void OnFadingStart()
    {
        if (OnLevelStartEnding != null)
            OnLevelStartEnding();
    }

    /// <summary>
    /// Waits one frame and resets the bar, then raises OnPreloadLevelBlocking and waits until every
    /// handler has unsubscribed before loading.
    /// </summary>
    private IEnumerator LoadLevelCoroutine(LevelsManager.Level levelToLoad)
    {
        yield return new WaitForEndOfFrame();
        this.fadeCover.LoadingProgress = 0;
        if (LevelsManager.OnPreloadLevelBlocking != null)
            LevelsManager.OnPreloadLevelBlocking();
        while (LevelsManager.OnPreloadLevelBlocking != null)
        {
            yield return new WaitForEndOfFrame();
        }

        LoadLevel(levelToLoad);
    }

    public static bool isFading = false;
    
    /// <summary>
    /// During the async load the bar covers its upper half: an operation progress of 0.4 shows as
    /// 0.7.
    /// </summary>
    private void Update()
    {
        if (levelLoadingState == LevelsManager.LoadingState.LevelPhysicallyLoading &&
            (loadingOp != null && fadeCover != null))
        {
            this.fadeCover.LoadingProgress = 0.5f + loadingOp.progress / 2;
        }
    }

    public static bool isLevelLoading;
    public static LevelsManager.LoadingState levelLoadingState;
    private AsyncOperation loadingOp;

    /// <summary>
    /// Ignores additive loads and scenes other than the current level's, so AddLevel calls or
    /// unrelated loads do not end the transition; the handler unsubscribes only on the matching
    /// scene.
    /// </summary>
    void OnSceneLoaded (Scene scene, LoadSceneMode mode)
    {
        if (mode == LoadSceneMode.Additive)
            return;
        if (CurLevel.GetName() != scene.name)
            return;
        SceneManager.sceneLoaded -= OnSceneLoaded;
        
        if (fadeCover != null)
            fadeCover.LoadingProgress = 1;
        loadingOp = null;
        LevelWasFullyLoaded();
    }

    /// <summary>
    /// OnLevelLoaded fires before the fade hides, and HideFadingCoroutine continues one frame
    /// later.
    /// </summary>
    private void LevelWasFullyLoaded()
    {
        if (InstancesManager.logger != null)
            InstancesManager.logger.AddLogItem("Finished loading level: " + CurLevel.name, "LevelWasFullyLoaded", LogType.Log);
        levelLoadingState = LevelsManager.LoadingState.LevelPhysicallyLoaded;
        
        if (OnLevelLoaded != null)
            OnLevelLoaded(CurLevel);
        Profiling.DiffSnapshot();
        StartCoroutine(HideFadingCoroutine());
    }

    /// <summary>
    /// Switches audio, then waits on OnLevelLoadedBlocking like the preload step. With an active
    /// fade, the flags are reset later by OnFadingWasHidden; without one they are reset here, and
    /// OnLevelLoadedAndFadeWasHidden is not raised.
    /// </summary>
    private IEnumerator HideFadingCoroutine()
    {
        yield return new WaitForEndOfFrame();

        InstancesManager.AudioManager.SwitchPlaylistToCurrentLevel(curLevelID, useFading, fadingTime);
        if (OnLevelLoadedBlocking != null)
            OnLevelLoadedBlocking(CurLevel);
        while (OnLevelLoadedBlocking != null)
        {
            yield return new WaitForEndOfFrame();
        }

        if (useFading && isFading)
            fadeCover.HideLoading();
        else
        {
            isLevelLoading = false;
            levelLoadingState = LoadingState.Idle;
        }
    }
    
    /// <summary>
    /// End of the chain: clears the shared flags so the next LoadLevel way is accepted.
    /// </summary>
    private void OnFadingWasHidden()
    {
        isFading = false;
        isLevelLoading = false;
        levelLoadingState = LevelsManager.LoadingState.Idle;
        if (OnLevelLoadedAndFadeWasHidden != null)
            OnLevelLoadedAndFadeWasHidden();
    }

    /// <summary>
    /// Base for graph nodes: a name plus an editor rectangle.
    /// </summary>
    [Serializable]
    public class EditorItem
  {
    public string name = string.Empty;
    /// <summary>
    /// The default rectangle is 1×1; the constructor taking startPosition moves its center and
    /// keeps that size.
    /// </summary>
    public Rect position = new Rect(10f, 10f, 1f, 1f);

    public EditorItem()
    {
    }

    public EditorItem(string itemName)
    {
      this.name = itemName;
    }

    public EditorItem(string itemName, Vector2 startPosition)
    {
      this.name = itemName;
      this.position.center = startPosition;
    }

    /// <summary>
    /// Last '/'-separated part of name, e.g. "World/Forest" gives "Forest"; a name without '/' is
    /// returned whole.
    /// </summary>
    public string GetName()
    {
      string[] parts = this.name.Split('/');
      return parts[parts.Length - 1];
    }
  }

  [Serializable]
  public class Level : LevelsManager.EditorItem
  {
    /// <summary>
    /// Key used by ways, groups and the current and previous ids; RemoveLevel keeps the set dense.
    /// </summary>
    public int id;
    public LevelsManager.Level.KilledState_ForEditor killedState_ForEditor;
    /// <summary>
    /// Outgoing ways owned by this level.
    /// </summary>
    public List<LevelsManager.Way> Ways;

    public Level()
    {
      this.Ways = new List<LevelsManager.Way>();
    }

    public Level(int levelID, string levelName)
      : base(levelName)
    {
      this.id = levelID;
      this.Ways = new List<LevelsManager.Way>();
    }

    public Level(int levelID, string levelName, Vector2 startPosition)
      : base(levelName, startPosition)
    {
      this.id = levelID;
      this.Ways = new List<LevelsManager.Way>();
    }

    public enum KilledState_ForEditor
    {
      NONE,
      CONSTANT,
    }
  }

  [Serializable]
  public class Way : LevelsManager.EditorItem
  {
    /// <summary>
    /// -1 means unassigned. For levelID it also means no target, which GoByWay turns into false
    /// unless some level has id -1.
    /// </summary>
    public int id = -1;
    public int levelID = -1;
    public LevelsManager.LoadType levelLoadType = LevelsManager.LoadType.LoadLevel;

    public Way()
      : base("EmptyWay")
    {
    }

    public Way(string wayName, int wayID)
      : base(wayName)
    {
      this.id = wayID;
    }

    public Way(string wayName, int wayID, Vector2 startPosition)
      : base(wayName, startPosition)
    {
      this.id = wayID;
    }
  }

  /// <summary>
  /// None makes GoByWay return false, AddLevel loads additively, and LoadLevel replaces the scene.
  /// </summary>
  public enum LoadType
  {
    None,
    LoadLevel,
    AddLevel,
  }

  /// <summary>
  /// One transition's progression: WillBeLoaded while fading in, PhysicallyLoading during the async
  /// load (when Update drives the bar), PhysicallyLoaded once the scene arrives, and Idle after the
  /// cover is hidden.
  /// </summary>
  public enum LoadingState
  {
    Idle,
    LevelWillBeLoaded,
    LevelPhysicallyLoading,
    LevelPhysicallyLoaded,
  }

  /// <summary>
  /// A set of level ids sharing a list of ways, which GetWay(Level, string) consults for any member
  /// level.
  /// </summary>
  [Serializable]
  public class Group : LevelsManager.EditorItem
  {
    public int id = -1;
    [SerializeField]
    protected List<int> levels;
    [SerializeField]
    protected List<LevelsManager.Way> ways;
    [NonSerialized]
    internal LevelsManager container;

    public List<int> Levels
    {
      get
      {
        return this.levels;
      }
    }

    public List<LevelsManager.Way> Ways
    {
      get
      {
        return this.ways;
      }
    }

    public Group()
      : base("Empty Group")
    {
      this.levels = new List<int>();
      this.ways = new List<LevelsManager.Way>();
    }

    public Group(string grpName, int grpID)
      : base(grpName)
    {
      this.levels = new List<int>();
      this.ways = new List<LevelsManager.Way>();
      this.id = grpID;
    }

    /// <summary>
    /// Resolves ids through the given manager: ids with no matching level produce null entries, and
    /// a null manager yields an empty list.
    /// </summary>
    public List<LevelsManager.Level> GetLevels(LevelsManager container)
    {
      List<LevelsManager.Level> levelList = new List<LevelsManager.Level>();
      if (container == null)
        return levelList;
      for (int index = 0; index < this.levels.Count; ++index)
        levelList.Add(container.GetLevel(this.levels[index]));
      return levelList;
    }

    public bool ContainsWay(int id)
    {
      for (int index = 0; index < this.ways.Count; ++index)
      {
        if (this.ways[index].id == id)
          return true;
      }
      return false;
    }

    public bool ContainsWay(string wayName)
    {
      for (int index = 0; index < this.ways.Count; ++index)
      {
        if (this.ways[index].name == wayName)
          return true;
      }
      return false;
    }

    public LevelsManager.Way GetWay(int id)
    {
      for (int index = 0; index < this.ways.Count; ++index)
      {
        if (this.ways[index].id == id)
          return this.ways[index];
      }
      return null;
    }

    public LevelsManager.Way GetWay(string wayName)
    {
      for (int index = 0; index < this.ways.Count; ++index)
      {
        if (this.ways[index].name == wayName)
          return this.ways[index];
      }
      return null;
    }
  }
}
