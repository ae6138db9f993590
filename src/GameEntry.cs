/*
 * Supplies the game's settings object as a new MahjongSettings wherever CoreEngine.Settings is
 * expected.
 */
using UnityEngine;

public class GameEntry {
	public static CoreEngine.Settings CreateGameSettings() {
		return new MahjongSettings ();
	}
}
