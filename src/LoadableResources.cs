/*
 * Shared string paths: a folder prefix for layout resources and the asset paths of three Unity
 * scenes.
 */
using UnityEngine;

public static class LoadableResources {

	public static string LayoutsPath = "Layouts/";

	public static string LoadUIPrototyping = "Assets/GameContent/GUI/UIPrototyping.unity";
	public static string LoadGame = "Assets/GameContent/Game/Game.unity";
	public static string LoadEditor = "Assets/GameContent/Game/LevelEditor/LevelEditor.unity";
}
