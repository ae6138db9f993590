/*
 * Starter for the leaderboard window. It picks the TopList43 layout on 4:3 or 1.5-ratio screens
 * and TopList otherwise, and it passes the starting layout number to the view.
 */
using UnityEngine;

public class TopListStarter : IWindowStarter
{
    private readonly int startLayout;

    public TopListStarter(int startLayout = 0)
    {
        this.startLayout = startLayout;
    }

	public string GetGroup()
	{
		return "TopList";
	}

	public string GetName()
	{
        if (Extensions.IsScreen43() || Extensions.IsScreenRatio(1.5f))
        {
            return "TopList43";
        }
		return "TopList";
	}

	public void SetupModels(ViewController viewController)
	{
	    (viewController as TopListView).StartLayout = startLayout;
	}
}
