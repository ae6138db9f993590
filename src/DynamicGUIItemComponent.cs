/*
 * Base for a GUI item that adds a Unity component to a parent object and reports readiness through
 * an event. Create stores the cache and download flags, then passes Add's result to Init;
 * subclasses override these, since the defaults add nothing.
 */
using UnityEngine;
using System;
using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptIn)]
public class DynamicGUIItemComponent
{
    public bool UseCache;

    public string LocationPath = string.Empty;
    public string CachePath = string.Empty;

    public bool AsyncDownload = true;

    protected bool ready = true;

    public event Action OnReady;

    public bool Ready {
        get {
            return ready;
        }
        set {
            // OnReady fires only on a false-to-true change; repeating true or setting false raises
            // nothing.
            if(ready != value) {
                ready = value;
                
                if(ready) {
                    if (OnReady != null) {
                        OnReady.Invoke();
                    }
                }
            }
        }
    }

    public virtual bool IsCacheAvailable() {
        return false;
    }

    public virtual Component Create(GameObject parent, bool useCache, bool asyncDownload) {
        // Flags are stored before Add and Init run so overrides can read them.
        UseCache = useCache;
        AsyncDownload = asyncDownload;
        return Init(Add(parent));
    }

    public virtual Component Add(GameObject parent) {
        return null;
    }

    public virtual Component Init(Component source) {
        return source;
    }

    public virtual bool Scan(Component source) {
        return true;
    }

    public virtual void Dispose() {
        OnReady = null;
    }
}
