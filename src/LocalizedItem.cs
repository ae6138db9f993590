/*
 * Localized entry that can hold per-platform variants keyed by platform name; Instance picks the
 * variant for the current build platform. Load fills the variants first, then this item.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LocalizedItem
{
    public string ID;

    #region platform localization

    protected Dictionary<string, LocalizedItem> platformItems = new Dictionary<string, LocalizedItem>();

    public Dictionary<string, LocalizedItem> PlatformStyles => platformItems;

    public string[] Platforms
    {
        get { return GenericTooer.DictionaryKeysToArray<string, LocalizedItem>(platformItems); }
    }

    /// <summary>
    /// The getter returns null for an unknown key; the setter adds or replaces.
    /// </summary>
    public LocalizedItem this[string key]
    {
        get { return platformItems.ContainsKey(key) ? platformItems[key] : null; }
        set
        {
            if (platformItems.ContainsKey(key))
                platformItems[key] = value;
            else
                platformItems.Add(key, value);
        }
    }

    /// <summary>
    /// Falls back to this item when the current platform has no variant.
    /// </summary>
    public LocalizedItem Instance
    {
        get
        {
            return platformItems.ContainsKey(Platformer.CurBuildPlatform)
                ? platformItems[Platformer.CurBuildPlatform]
                : this;
        }
    }

    #endregion

    public LocalizedItem()
    {
        ID = String.Empty;
    }

    public LocalizedItem(string id)
    {
        ID = id;
    }

    protected virtual bool Load(Dictionary<string, LocalizedItem> storage)
    {
        return true;
    }

    /// <summary>
    /// Each variant loads with both stores. This item tries its own storage first and uses
    /// sharedStorage only when that fails; the base Load returns true, so the fallback matters only
    /// in overrides.
    /// </summary>
    public virtual bool Load(Dictionary<string, LocalizedItem> storage, Dictionary<string, LocalizedItem> sharedStorage)
    {
        foreach (LocalizedItem localizedItem in platformItems.Values)
        {
            localizedItem.Load(storage, sharedStorage);
        }

        if (Load(storage))
            return true;

        return sharedStorage != null ? Load(sharedStorage) : false;
    }

    public virtual void CleanUp()
    {
    }
}
