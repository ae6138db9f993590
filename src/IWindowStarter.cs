/// <summary>
/// Describes one window type for WindowsManager: the prefab is "GUI/" + group + "/" + name, and
/// SetupModels hands the starter's data to a new instance before it is initialised.
/// </summary>
public interface IWindowStarter
{
	string GetGroup();

	string GetName();

	void SetupModels(ViewController viewController);
}
