/*
 * Starts the CancelGamePopup window in the Popups group and sets up no models.
 */
using UnityEngine;


public class CancelGameStarter : IWindowStarter {
    public string GetGroup() {
        return "Popups";
    }

    public string GetName() {
        return "CancelGamePopup";
    }

    public void SetupModels(ViewController viewController) {
    }
}
