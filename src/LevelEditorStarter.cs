/*
 * Window starter for the level editor, under group and name "LevelEditor"; it sets up no models.
 */
using UnityEngine;

public class LevelEditorStarter : IWindowStarter {
	public string GetGroup () {
		return "LevelEditor";
	}
	public string GetName () {
		return "LevelEditor";
	}

	public void SetupModels (ViewController viewController) {
	}
}
