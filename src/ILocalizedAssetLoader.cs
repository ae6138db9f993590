using System.Collections.Generic;

/// <summary>
/// Reads the items of one asset kind of a localization folder, keyed by item ID.
/// </summary>
public interface ILocalizedAssetLoader
{
	Dictionary<string, LocalizedItem> LoadAssets(string path);
}
