/*
 * One row of a leaderboard list, reused for different positions. Init(index, partition) shows
 * placeholder text and the default avatar while a page of entries loads, and listens for that
 * page's OnLoad. When the page loads, OnLoad finds this row's entry and calls Init(info, notLast)
 * to fill in rank, name, time and avatar. Before rebinding, each Init detaches any pending page or
 * avatar subscription, so a recycled row is not updated by a result meant for its previous
 * position.
 */
using UnityEngine;

using Object = UnityEngine.Object;

public class TopListLine : MonoBehaviourEx
{
    public UILabel UsernameLabel;
    public UILabel TimeLabel;
    public UILabel NumLabel;
    public UITexture AvatarTexture;
    public BoxCollider Collider;
    public GameObject Line;
    public GameObject PickedLine;

    private int id;
    private bool loadingAvatar;
    private bool loading;
    private TopListView view;
    private TopListPartition curTopListPartition;
    private LeaderBoardInfo myInfo;
    public Texture2D defaultTexture;

    public void Init(int index, TopListPartition topListPartition)
    {
        if (view == null)
        {
            view = ViewController as TopListView;
        }

        if (loadingAvatar)
            myInfo.OnAvatarLoaded -= OnAvatarLoaded;

        if (loading)
        {
            curTopListPartition.OnLoad -= OnLoad;
        }
        loadingAvatar = loading = false;

        id = index;
        curTopListPartition = topListPartition;
        topListPartition.OnLoad += OnLoad;
        loading = true;

        // The rank is shown one-based and padded to two digits: index 4 shows 05, and index 11
        // shows 12.
        NumLabel.text = (index + 1).ToString();
        if (NumLabel.text.Length == 1)
            NumLabel.text = "0" + NumLabel.text;

        UsernameLabel.text = "...";
        TimeLabel.text = "...";
        AvatarTexture.mainTexture = defaultTexture;

        if (PickedLine != null)
            PickedLine.SetActive(false);
    }

    public void Init(LeaderBoardInfo info, bool notLast)
    {
        if (PickedLine != null)
            PickedLine.SetActive(false);
        if (view == null)
        {
            view = ViewController as TopListView;
        }

        if (loadingAvatar)
            myInfo.OnAvatarLoaded -= OnAvatarLoaded;

        if (loading)
        {
            curTopListPartition.OnLoad -= OnLoad;
        }

        if (Collider != null)
            Collider.enabled = true;

        if (Line != null)
            Line.SetActive(notLast);

        loadingAvatar = loading = false;

        myInfo = info;

        id = info.Position;

        NumLabel.text = (info.Position + 1).ToString();
        if (NumLabel.text.Length == 1)
            NumLabel.text = "0" + NumLabel.text;

        UsernameLabel.text = info.Nickname;

        TimeLabel.text = TimeConverter.GetTotalMinutes(info.Score) + LocalizationManager.GetLocalizedString("ID_Text_MinutesSmall", true) +
            TimeConverter.GetSeconds(info.Score) + LocalizationManager.GetLocalizedString("ID_Text_SecondsSmall", true);

        if (info.Avatar == null)
        {
            AvatarTexture.mainTexture = defaultTexture;
            info.OnAvatarLoaded += OnAvatarLoaded;
            loadingAvatar = true;
        }
        else
        {
            OnAvatarLoaded(info.Avatar);
        }
    }

    /// <summary>
    /// A null avatar falls back to the default texture. The texture is stored on the entry, so a
    /// later Init finds a non-null Avatar and applies it directly without waiting again.
    /// </summary>
    void OnAvatarLoaded(Texture2D avatar)
    {
        if (avatar == null)
            avatar = defaultTexture;
        myInfo.Avatar = avatar;
        loadingAvatar = false;
        AvatarTexture.mainTexture = avatar;
    }

    void OnLoad(TopListPartition topListPartition)
    {
        loading = false;
        topListPartition.OnLoad -= OnLoad;
        // The entry's place in the page is id minus startPos. For example, id 23 in a page
        // starting at 20 reads item 3; if the page is too short for that, the row keeps its
        // placeholders.
        if (topListPartition.leaderBoardInfoArrayListPartition.Count > id - topListPartition.startPos)
        {
            var info = topListPartition.leaderBoardInfoArrayListPartition[id - topListPartition.startPos] as LeaderBoardInfo;
            // The row at the view's last position, maxArrayListSize - 1, hides its separator line.
            Init(info, view.maxArrayListSize - 1 != info.Position);
        }
    }

    public void OnPick()
    {
        view.PickRevengePlayer(id);
        if (PickedLine != null)
            PickedLine.SetActive(true);
    }

    public void Unpick()
    {
        if (PickedLine != null)
            PickedLine.SetActive(false);
    }
}
