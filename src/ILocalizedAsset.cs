using System;

/// <summary>
/// A kind of localized asset: the Resources sub-folder it lives in and the item types it holds.
/// </summary>
public interface ILocalizedAsset
{
	string GetAssetType();

	Type[] GetLocalizedItemTypes();
}
