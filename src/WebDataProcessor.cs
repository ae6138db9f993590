using UnityEngine;

/// <summary>
/// Keeps the player's game state in the hosting web page's storage (web builds). The page is asked
/// for the stored data at start and answers through SendMessage to OnWebDataLoaded; every save
/// pushes the data back. The shared variant uses one storage for all games of the publisher.
/// </summary>
public class WebDataProcessor : MonoBehaviour
{
	public const string LoadFunction = "LoadGameData";
	public const string SaveFunction = "SaveGameData";

	protected bool shared = false;
	protected bool subscribed = false;

	public bool IsShared
	{
		get { return shared; }
	}

	protected string StorageKey
	{
		get { return shared ? "shared" : InstancesManager.Settings.productName; }
	}

	public void Init()
	{
		Setup(false);
	}

	public void InitShared()
	{
		Setup(true);
	}

	protected void Setup(bool sharedStorage)
	{
		shared = sharedStorage;
		if (!subscribed)
		{
			InstancesManager.OnPostSave += OnPostSave;
			subscribed = true;
		}
		Application.ExternalCall(LoadFunction, StorageKey, gameObject.name, "OnWebDataLoaded");
	}

	/// <summary>
	/// Called by the page with the stored data; empty when nothing was stored.
	/// </summary>
	public void OnWebDataLoaded(string data)
	{
		if (string.IsNullOrEmpty(data) || CurrentGameState.Instance == null)
		{
			return;
		}
		CurrentGameState.Instance.LoadFromData(data, false);
	}

	private void OnPostSave()
	{
		if (CurrentGameState.Instance == null)
		{
			return;
		}
		Application.ExternalCall(SaveFunction, StorageKey, CurrentGameState.Instance.SaveToData());
	}

	private void OnDestroy()
	{
		if (subscribed)
		{
			InstancesManager.OnPostSave -= OnPostSave;
		}
	}
}
