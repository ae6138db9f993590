/// <summary>
/// Starts the NewGame window from the NewGame group; SetupModels does nothing.
/// </summary>
public class NewGameStarter : IWindowStarter {
    

    public string GetGroup() {
        return "NewGame";
    }

    public string GetName() {
        return "NewGame";
    }

    public void SetupModels(ViewController viewController) {
        

    }
}
