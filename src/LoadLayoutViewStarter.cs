/*
 * Starts the LoadLayout window. It picks the LoadLayout43 variant when IsScreen43 or
 * IsScreenRatio(1.5f) holds, and sets up no models.
 */
using UnityEngine;
public class LoadLayoutViewStarter : IWindowStarter {
    public string GetGroup() {
        return "LoadLayout";
    }

    public string GetName() {
        if (Extensions.IsScreen43() || Extensions.IsScreenRatio(1.5f)) {
            return "LoadLayout43";
        }
        else {
            return "LoadLayout";
        }
    }
    

    public void SetupModels(ViewController viewController) {
    }
}
