using System.Collections.Generic;

/// <summary>
/// Anything that holds model links which must be re-pointed after deserialization or cloning.
/// </summary>
public interface IModelLinksProvider
{
	// The links to resolve; null or an empty list when there are none.
	List<IModelLink> GetLinks();
}
