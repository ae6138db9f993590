/*
 * Records Mahjong moves as an ordered list of match and undo actions and replays them one index at
 * a time through the Mahjong and PlayerController singletons.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class TrackInfo {
	public string Code;

	public List <IMahjongAction> MahjongActions = new List<IMahjongAction> ();

	public TrackInfo() {

	}

	public void AddMatchAction(int x1, int y1, int layer1, int x2, int y2, int layer2) {
		IMahjongAction action = new MatchAction {
			layer1 = layer1,
			x1 = x1,
			y1 = y1,
			layer2 = layer2,
			x2 = x2,
			y2 = y2
		};
		MahjongActions.Add (action);
	}

	public void AddUndoAction() {
		MahjongActions.Add (new UndoAction ());
	}

	/// <summary>
	/// An index equal to the action count returns quietly and marks the end of replay; negative or
	/// larger indices throw from the list indexer.
	/// </summary>
	public void DoAction(int i) {
		if (i == MahjongActions.Count) {
			return;
		}
		MahjongActions [i].DoAction ();
	}

	#region Actions

	public abstract class IMahjongAction {
		public abstract void DoAction();
	}

	public class MatchAction : IMahjongAction {
		public int x1;
		public int y1;
		public int layer1;
		public int x2;
		public int y2;
		public int layer2;
		/// <summary>
		/// Replays a match by selecting the two tiles in turn, each looked up by its coordinates in
		/// the current layout.
		/// </summary>
		public override void DoAction () {
			Mahjong.Instance.Select (PlayerController.Instance.Layout.GetTile (x1, y1, layer1));
			Mahjong.Instance.Select (PlayerController.Instance.Layout.GetTile (x2, y2, layer2));
		}
	}

	public class UndoAction : IMahjongAction {
		public override void DoAction () {
			Mahjong.Instance.Undo ();
		}
	}

	#endregion
}
