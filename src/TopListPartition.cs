using System;
using System.Collections;

/// <summary>
/// A range of leaderboard positions being requested; rows waiting on it subscribe to OnLoad.
/// </summary>
public class TopListPartition
{
    public TopListView view;
    public ArrayList leaderBoardInfoArrayListPartition;

    public int startPos;
    public int count;

    public event Action<TopListPartition> OnLoad;

    public void OnLoadSuccess(ArrayList list)
    {
        // Every pending page hears each leaderboard reply; one that starts at another position
        // answers another page.
        if (list.Count > 0 && (list[0] as LeaderBoardInfo).Position != startPos)
        {
            return;
        }

        // Leaves the pending list whether or not any entries came back.
        view.topListPartitions.Remove(this);

        // With no entries OnLoad is never raised; the handlers and waiting rows are still dropped.
        if (list.Count == 0)
        {
            Clear();
            return;
        }

        for (int i = 0; i < list.Count; i++)
        {
            var info = list[i] as LeaderBoardInfo;
            // Entries are keyed by position in the shared view collection; Add fails if a position
            // is already present.
            view.leaderBoardInfoByPosition.Add(info.Position, info);
        }

        leaderBoardInfoArrayListPartition = list;
        for (int i = 0; i < list.Count; i++)
        {
            var info = list[i] as LeaderBoardInfo;
            GameRoom.Instance.LoadPictureURL(view, info.AvatarUrl, info.OnAvatarLoadedCallback);
        }
        if (OnLoad != null)
            OnLoad(this);
        // Clear drops the GameRoom handlers and all OnLoad subscribers after they have been
        // notified.
        Clear();
    }

    public void OnLoadFail(GameRoom.FailReason obj)
    {
        view.topListPartitions.Remove(this);
        Mahjong.ShowError(obj);
        Clear();
    }

    public void Clear()
    {
        GameRoom.Instance.OnGetLeaderBoardSuccess -= OnLoadSuccess;
        GameRoom.Instance.OnGetLeaderBoardFail -= OnLoadFail;
        OnLoad = null;
    }
}
