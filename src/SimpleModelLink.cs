/*
 * Pairs a link path with its resolved model; SetLinkedModel sets Model to null when the given node
 * is not a T.
 */
using System;

[Serializable]
public class SimpleModelLink<T> : IModelLink, ICloneable where T : DataNode {
	public T Model;
	public string Path = string.Empty;

	public SimpleModelLink() { }

	public SimpleModelLink(string link) {
		Path = link;
	}
	
	public string GetLinkPath() {
		return Path;
	}
	
	public void SetLinkedModel(DataNode model) {
		Model = model as T;
	}

	public object Clone() {
		// The clone keeps both the path and the current Model.
		return new SimpleModelLink<T>(Path) {
			Model = Model
		};
	}
}
