/// <summary>
/// Starts the Login window from the Login group, with no models.
/// </summary>
public class LoginStarter : IWindowStarter {
    public string GetGroup() {
        return "Login";
    }

    public string GetName() {
        return "Login";
    }

    public void SetupModels(ViewController viewController) {
    }
}
