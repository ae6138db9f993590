/// <summary>
/// A manager that InstancesContainer creates and owns. Init runs once, right after creation.
/// </summary>
public interface ICoreManager
{
	bool Init();
}
