/*
 * Turns a tk2d tile map into a named layout and saves it as JSON under Resources/Layouts in the
 * project's data folder.
 */
using UnityEngine;
public class tk2dTileMapConverter : MonoBehaviourEx {
	
	public void Convert(tk2dTileMap tileMap, string name)  {
		Serialization.Serialize (Layout.CreateLayoutFromTilemap (tileMap, name), Application.dataPath  + "/Resources/Layouts/" + name + ".json");
	}
}
