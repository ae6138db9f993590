/*
 * JSON-serialisable record of one finished game on a layout, with a field-by-field Clone and an
 * Equals that matches only when all four fields agree; a null argument compares unequal.
 */
using System;
using Newtonsoft.Json;

public class GameResult : ICloneable, IEquatable<GameResult>
{
	[JsonProperty]
	public string LayoutID;

	[JsonProperty]
	public bool Victory;

	[JsonProperty]
	public long Time;

	[JsonProperty]
	public bool ToLeaderBoard;

	public object Clone()
	{
		return new GameResult
		{
			LayoutID = LayoutID,
			Victory = Victory,
			Time = Time,
			ToLeaderBoard = ToLeaderBoard
		};
	}

	public bool Equals(GameResult other)
	{
		if (other == null) return false;
		return other.LayoutID == LayoutID && other.Victory == Victory && other.Time == Time && ToLeaderBoard == other.ToLeaderBoard;
	}
}
