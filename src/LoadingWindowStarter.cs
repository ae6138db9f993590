/*
 * Registers the loading window under group and name "Loading"; it prepares no models.
 */
using UnityEngine;

public class LoadingWindowStarter : IWindowStarter
{
    public void SetupModels(ViewController viewController)
    {
        
    }

    public string GetGroup()
    {
        return "Loading";
    }

    public string GetName()
    {
        return "Loading";
    }
}
