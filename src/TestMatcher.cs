/*
 * Loops a tile match animation: Start records both tiles' local positions, subscribes to the
 * static TileVision.OnMatchEnd and plays the animation, and each time that event fires, both tiles
 * are revived at those positions and it replays. isNew picks ShowMatchAnimation2.
 */
using UnityEngine;

public class TestMatcher : MonoBehaviourEx
{
	private Vector3 leftStartPos;
	private Vector3 rightStartPos;
	public TileVision LeftTile = null;
	public TileVision RightTile = null;
	public bool isNew = false;

	void Start()
	{
		// Positions are captured before the first animation moves the tiles.
		leftStartPos = new Vector3(LeftTile.transform.localPosition.x, LeftTile.transform.localPosition.y, LeftTile.transform.localPosition.z);
		rightStartPos = new Vector3(RightTile.transform.localPosition.x, RightTile.transform.localPosition.y, RightTile.transform.localPosition.z);
		TileVision.OnMatchEnd += OnMatchEnd;
		if (isNew == true)
			TileVision.ShowMatchAnimation2(RightTile, LeftTile);
		else
			TileVision.ShowMatchAnimation(RightTile, LeftTile);
	}

	private void OnMatchEnd()
	{
		LeftTile.ReviveTest(leftStartPos);
		RightTile.ReviveTest(rightStartPos);
		if (isNew == true)
			TileVision.ShowMatchAnimation2(RightTile, LeftTile);
		else
			TileVision.ShowMatchAnimation(RightTile, LeftTile);
		
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// The event is static, so without unsubscribing it would keep calling this destroyed
		// object.
		TileVision.OnMatchEnd -= OnMatchEnd;
	}
}
