using System.Collections.Generic;

/// <summary>
/// Base of the game's windows. Keeps track of the shown windows that block input, because the ad
/// banner may only appear while none of them is on screen.
/// </summary>
public class MahjongViewController : ViewController
{
	private static readonly List<MahjongViewController> shownBlockingViews = new List<MahjongViewController>();

	/// <summary>
	/// True while no input-blocking window is showing, shown or hiding; overlays such as the
	/// in-game bar do not count.
	/// </summary>
	public static bool CanShowBanner
	{
		get
		{
			// Windows destroyed without closing (scene change) compare equal to null.
			shownBlockingViews.RemoveAll(v => v == null);
			return shownBlockingViews.Count == 0;
		}
	}

	protected override void OnStateChanged(WindowState newState)
	{
		base.OnStateChanged(newState);
		if (newState == WindowState.Hidden || !InputBlockNeeded)
		{
			shownBlockingViews.Remove(this);
		}
		else if (!shownBlockingViews.Contains(this))
		{
			shownBlockingViews.Add(this);
		}
	}

	protected override void OnDestroy()
	{
		shownBlockingViews.Remove(this);
		base.OnDestroy();
	}
}
