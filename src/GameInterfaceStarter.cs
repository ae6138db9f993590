/*
 * Window starter for the in-game interface; it sets no model data on the view.
 */
using UnityEngine;

public class GameInterfaceStarter: IWindowStarter
{

    public string GetGroup()
    {
        return "GameInterface";
    }

    public string GetName()
    {
        return "GameInterface";
    }

    public void SetupModels(ViewController viewController)
    {
        
    }
}
