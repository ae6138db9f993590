/// <summary>
/// A reference from a model (or from data attached to it) to another model, kept as a path. The
/// path is what gets saved; after loading, CurrentGameState resolves it and hands the model back
/// through SetLinkedModel.
/// </summary>
public interface IModelLink
{
	// Path of the linked model, e.g. "Settings.PlayerSettings".
	string GetLinkPath();

	// Receives the model found at the path, or null when there is none.
	void SetLinkedModel(DataNode model);
}
