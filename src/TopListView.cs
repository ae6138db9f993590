/*
 * Leaderboard window that shows one layout's ranking at a time and loads it in a chain of
 * requests. Select asks GameRoom for the player's own entry, whose handler requests the first
 * page; that handler fills leaderBoardInfoByPosition and asks for the player count, whose handler
 * sets maxArrayListSize and builds the list. Each step subscribes its handlers just before its
 * request, and they remove themselves when called; a failure in this chain rolls back to the
 * previous layout and shows the error. Rows outside the loaded entries are fetched on demand in
 * pages held by TopListPartition.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TopListView : MahjongViewController, IBackButtonProcessor
{
	/// <summary>
	/// Rows per leaderboard request; on-demand pages start at multiples of this, so row 23 falls in
	/// the page for rows 20 to 29.
	/// </summary>
	private const int portionSize = 10;

	public GameObject LinePrefab;
	public UIScrollView ScrollView;
	public UIWrapContent Grid;
	public UILabel LayoutName;
	public UISprite LayoutSprite;
	public UISprite LeftButtonSprite;
	public UISprite RightButtonSprite;
	public UILabel CurLayerNum;
	public UISprite Top5Button;
	public UISprite MyPositionButton;

    public event Action<string> OnPlay;
    public event Action<string, LeaderBoardInfo> OnRevenge;

    private int selected = 0;
	/// <summary>
	/// Layout index to return to when a load for a newly chosen layout fails.
	/// </summary>
	private int prevSelected = 0;
	private LayerListModel layerListModel;
	private readonly List<TopListLine> lineList = new List<TopListLine>();
	public TopListLine playerLine;
	public GameObject[] PlayerCorners;
	public GameObject[] PlayerLineGameObjects;
	/// <summary>
	/// Loaded entries keyed by rank position; the first-page handler replaces it on every layout
	/// change.
	/// </summary>
	public SortedDictionary<int, LeaderBoardInfo> leaderBoardInfoByPosition = new SortedDictionary<int, LeaderBoardInfo>();
	/// <summary>
	/// Number of rows the grid may show, set from the player count; it also dims the top-5 button
	/// below 5.
	/// </summary>
	public int maxArrayListSize = 20;
	public List<TopListPartition> topListPartitions = new List<TopListPartition>();
    
	private LeaderBoardInfo playerLeaderBoardInfo;
	/// <summary>
	/// Player entry of the previously shown layout, put back if the first page or the count fails
	/// to load.
	/// </summary>
	private LeaderBoardInfo lastPlayerLeaderBoardInfo;
	/// <summary>
	/// Position of the picked opponent, or -1 when none is picked, in which case revenge just plays
	/// the layout.
	/// </summary>
	private int revengePlayer = -1;
	private bool isStart = true;
	public int StartLayout;

	/// <summary>
	/// Clears the pick mark on every pooled line before storing the new position, which later keys
	/// leaderBoardInfoByPosition in OnRevengeClick.
	/// </summary>
	public void PickRevengePlayer(int picked)
	{
		if (revengePlayer != -1)
		{
			for (int i = 0; i < lineList.Count; i++)
			{
				lineList[i].Unpick();
			}
		}
        
		revengePlayer = picked;
	}

	/// <summary>
	/// Loading waits until the window is shown; Select then unsubscribes itself, so it runs once
	/// per Init.
	/// </summary>
	public override void Init()
	{
		selected = StartLayout;
		RefreshLayout();
		OnWindowWasShown += Select;
		base.Init();
	}

	/// <summary>
	/// Reads the model again on each call; arrows dim at the first and last layout, and the counter
	/// reads "1 of 12" for index 0 of 12 layouts, with the word localized.
	/// </summary>
	void RefreshLayout()
	{
		layerListModel = CurrentGameState.Instance.GetModel<LayerListModel>("Layers.LayerListModel");

		LayoutName.text = LocalizationManager.GetLocalizedString(layerListModel.layerLocalizationIDs[selected], true);
		LayoutSprite.spriteName = layerListModel.spriteNames[selected];

		LeftButtonSprite.alpha = 1f;
		RightButtonSprite.alpha = 1f;

		if (selected == 0)
		{
			LeftButtonSprite.alpha = .3f;
		}
		if (selected == layerListModel.layerIDs.Count - 1)
		{
			RightButtonSprite.alpha = .3f;
		}

		if (maxArrayListSize < 5)
		{
			Top5Button.alpha = .3f;
		}
		else
		{
			Top5Button.alpha = 1f;
		}

		CurLayerNum.text = (selected + 1) + " " + LocalizationManager.GetLocalizedString("ID_Text_TopList_of", true) + " " + layerListModel.layerIDs.Count;
	}

	private void Select(ViewController obj = null)
	{
		OnWindowWasShown -= Select;

		// Stops coroutines and drops pending pages of the previous layout before the new load
		// starts.
		StopAllCoroutines();
		for (int i = 0; i < topListPartitions.Count; i++)
		{
			topListPartitions[i].Clear();
		}
		topListPartitions.Clear();
		GameRoom.Instance.OnGetMyLeaderBoardSuccessFull += OnGetMyLeaderBoardSuccess;
		GameRoom.Instance.OnGetMyLeaderBoardFail += OnGetMyLeaderBoardFail;
		InputHelper.ShowActivityView();
		GameRoom.Instance.GetMyLeaderBoard(layerListModel.layerIDs[selected]);
	}

	void ShowSelectedTopList()
	{
		if (isStart)
		{
			// Pooled lines: enough to fill the panel plus one that wraps around, so a 600-high
			// panel with 100-high lines gets 7.
			int count = Mathf.CeilToInt(ScrollView.panel.height / LinePrefab.UIWidget().height) + 1;
			for (int i = 0; i < count; i++)
			{
				TopListLine line = Instantiate(LinePrefab, Grid.transform).GetComponent<TopListLine>();
				line.transform.localPosition = Vector3.zero;
				line.transform.localScale = Vector3.one;
				lineList.Add(line);
				line.gameObject.SetActive(false);
			}
			Grid.onInitializeItem = OnInitializeItem;
			isStart = false;
		}
		RefreshLayout();
		revengePlayer = -1;
		if (playerLeaderBoardInfo != null)
		{
			SetActivePlayerLineObjects(true);
			playerLine.Init(playerLeaderBoardInfo, false);
		    MyPositionButton.alpha = 1f;
		}
		else
		{
			SetActivePlayerLineObjects(false);
		    MyPositionButton.alpha = .3f;
		}

		// The grid counts rows downwards as negative real indexes; OnInitializeItem negates them
		// and hides any row at or beyond maxArrayListSize.
		Grid.minIndex = -maxArrayListSize;
		Grid.maxIndex = 0;
		Grid.SortBasedOnScrollMovement();
		ScrollView.ResetPosition();
	}

	void SetActivePlayerLineObjects(bool active)
	{
		for (int i = 0; i < PlayerLineGameObjects.Length; i++)
		{
			PlayerLineGameObjects[i].SetActive(active);
		}
		for (int i = 0; i < PlayerCorners.Length; i++)
		{
			PlayerCorners[i].SetActive(!active);
		}
	}

	void OnInitializeItem(GameObject go, int wrapIndex, int realIndex)
	{
		int index = -realIndex;
		if (index < 0 || index >= maxArrayListSize)
		{
			go.SetActive(false);
			return;
		}
		go.SetActive(true);

		// An unloaded row either joins a pending page or starts a new one, so each page is
		// requested once.
		if (NotLoadedPos(index))
		{
			for (int i = 0; i < topListPartitions.Count; i++)
			{
				// A row joins only the pending page whose range holds it.
				if (index >= topListPartitions[i].startPos && index < topListPartitions[i].startPos + topListPartitions[i].count)
				{
					TopListLine line = go.GetComponent<TopListLine>();
					line.Init(index, topListPartitions[i]);
					return;
				}
			}

			TopListPartition currentPartition = new TopListPartition
			{
				view = this,
				count = portionSize,
				startPos = index - (index % portionSize)
			};

			topListPartitions.Add(currentPartition);

			// The page subscribes its own handlers, and the line is bound to it before the request
			// is sent.
			GameRoom.Instance.OnGetLeaderBoardFail += currentPartition.OnLoadFail;
			GameRoom.Instance.OnGetLeaderBoardSuccess += currentPartition.OnLoadSuccess;

			TopListLine line2 = go.GetComponent<TopListLine>();
			line2.Init(index, currentPartition);
			GameRoom.Instance.GetLeaderBoard(layerListModel.layerIDs[selected], currentPartition.startPos, currentPartition.count);
		}
		else
		{
			TopListLine line = go.GetComponent<TopListLine>();
			LeaderBoardInfo info = leaderBoardInfoByPosition[index];
			// Every row but the one at position maxArrayListSize-1 gets true as the second
			// argument.
			line.Init(info, info.Position != maxArrayListSize - 1);
		}
	}

	private bool NotLoadedPos(int index)
	{
		return !leaderBoardInfoByPosition.ContainsKey(index);
	}

	public void OnLeftClick()
	{
		// Moving past either end does nothing; otherwise the old index is kept for rollback before
		// the reload.
		if (selected == 0) return;
		prevSelected = selected;
		selected--;
		Select();
	}

	public void OnRightClick()
	{
		if (selected == layerListModel.layerIDs.Count - 1) return;
		prevSelected = selected;
		selected++;
		Select();
	}

    public override void OnBackButton()
    {
        Close();
    }

    /// <summary>
    /// The chosen layout index is stored on the player first; with no pick OnPlay gets the layout
    /// ID, otherwise OnRevenge also gets the picked entry. The window closes even if no handler is
    /// attached.
    /// </summary>
    public void OnRevengeClick()
    {
        PlayerController.Instance.PlayerInfo.RevengeLayout = selected;
        if (revengePlayer == -1)
        {
            if (OnPlay != null)
            {
                OnPlay(layerListModel.layerIDs[selected]);
            }
        }
        else if (OnRevenge != null)
        {
            OnRevenge(layerListModel.layerIDs[selected], leaderBoardInfoByPosition[revengePlayer]);
        }

        Close();
    }

	/// <summary>
	/// Last step of the load chain: the count bounds the grid, then the list is built.
	/// </summary>
	private void OnGetQuantityPlayersSuccess(int count)
	{
		GameRoom.Instance.OnGetQuantityPlayersFail -= OnGetQuantityPlayersFail;
		GameRoom.Instance.OnGetQuantityPlayersSuccess -= OnGetQuantityPlayersSuccess;
		maxArrayListSize = count;

		InputHelper.HideActivityView();
		ShowSelectedTopList();
	}

	private void OnGetQuantityPlayersFail(GameRoom.FailReason reason)
	{
		GameRoom.Instance.OnGetQuantityPlayersFail -= OnGetQuantityPlayersFail;
		GameRoom.Instance.OnGetQuantityPlayersSuccess -= OnGetQuantityPlayersSuccess;
		InputHelper.HideActivityView();

		selected = prevSelected;
		playerLeaderBoardInfo = lastPlayerLeaderBoardInfo;

		Mahjong.ShowError(reason);
	}

	/// <summary>
	/// Replaces all loaded entries with the first page and starts each avatar download; a repeated
	/// Position makes SortedDictionary.Add throw.
	/// </summary>
	private void OnGetLeaderBoardSuccess(ArrayList arrayList)
	{
		GameRoom.Instance.OnGetLeaderBoardFail -= OnGetLeaderBoardFail;
		GameRoom.Instance.OnGetLeaderBoardSuccess -= OnGetLeaderBoardSuccess;
		StopAllCoroutines();

		leaderBoardInfoByPosition = new SortedDictionary<int, LeaderBoardInfo>();

		for (int i = 0; i < arrayList.Count; i++)
		{
			LeaderBoardInfo l = arrayList[i] as LeaderBoardInfo;
			leaderBoardInfoByPosition.Add(l.Position, l);
			GameRoom.Instance.LoadPictureURL(this, l.AvatarUrl, l.OnAvatarLoadedCallback);
		}

		GameRoom.Instance.OnGetQuantityPlayersFail += OnGetQuantityPlayersFail;
		GameRoom.Instance.OnGetQuantityPlayersSuccess += OnGetQuantityPlayersSuccess;

		GameRoom.Instance.GetQuantityPlayers(layerListModel.layerIDs[selected]);
	}

	/// <summary>
	/// The old entry is kept for rollback; a null info means no own row, and ShowSelectedTopList
	/// then hides the player line. The avatar comes from the cached texture or, if not loaded yet,
	/// from a later OnAvatarLoad.
	/// </summary>
	private void OnGetMyLeaderBoardSuccess(LeaderBoardInfo info)
	{
		GameRoom.Instance.OnGetMyLeaderBoardSuccessFull -= OnGetMyLeaderBoardSuccess;
		GameRoom.Instance.OnGetMyLeaderBoardFail -= OnGetMyLeaderBoardFail;

		lastPlayerLeaderBoardInfo = playerLeaderBoardInfo;
		playerLeaderBoardInfo = info;

		if (info != null)
		{
			if (GameRoom.Instance.AvatarTexture != null)
			{
				info.Avatar = GameRoom.Instance.AvatarTexture;
			}
			else
			{
				GameRoom.Instance.OnAvatarLoad += OnAvatarLoad;
			}
		}
		GameRoom.Instance.OnGetLeaderBoardFail += OnGetLeaderBoardFail;
		GameRoom.Instance.OnGetLeaderBoardSuccess += OnGetLeaderBoardSuccess;
		GameRoom.Instance.GetLeaderBoard(layerListModel.layerIDs[selected], 0, portionSize);
	}

	private void OnAvatarLoad()
	{
		GameRoom.Instance.OnAvatarLoad -= OnAvatarLoad;
		// A layout switched to meanwhile may have no own entry.
		if (playerLeaderBoardInfo != null)
			playerLeaderBoardInfo.Avatar = GameRoom.Instance.AvatarTexture;
	}

	private void OnGetLeaderBoardFail(GameRoom.FailReason obj)
	{
		GameRoom.Instance.OnGetLeaderBoardFail -= OnGetLeaderBoardFail;
		GameRoom.Instance.OnGetLeaderBoardSuccess -= OnGetLeaderBoardSuccess;

		InputHelper.HideActivityView();

		selected = prevSelected;
		playerLeaderBoardInfo = lastPlayerLeaderBoardInfo;

		Mahjong.ShowError(obj);
	}

	private void OnGetMyLeaderBoardFail(GameRoom.FailReason obj)
	{
		GameRoom.Instance.OnGetMyLeaderBoardSuccessFull -= OnGetMyLeaderBoardSuccess;
		GameRoom.Instance.OnGetMyLeaderBoardFail -= OnGetMyLeaderBoardFail;

		InputHelper.HideActivityView();

		// Only the selection is restored, as the player entry is not replaced until this request
		// succeeds.
		selected = prevSelected;

		Mahjong.ShowError(obj);
	}

	public void OnTop5Click()
	{
		// Lays the pooled lines out from the top slot down, then reruns WrapContent between two
		// scroll resets so the list shows from row 0.
		for (int i = 0; i < Grid.transform.childCount; i++)
		{
			Grid.transform.GetChild(i).localPosition = new Vector3(0, -i * Grid.itemSize);
		}

		ScrollView.ResetPosition();
		Grid.WrapContent(true);
		ScrollView.ResetPosition();
	}

	public void OnMyPositionClick()
	{
		if (playerLeaderBoardInfo == null) return;

		int top = 2;

		for (int i = 0; i < Grid.transform.childCount; i++)
		{
			Grid.transform.GetChild(i).localPosition = new Vector3(0, -(playerLeaderBoardInfo.Position + i - top) * Grid.itemSize);
		}

		ScrollView.ResetPosition();
		Grid.WrapContent(true);
		ScrollView.ResetPosition();
	}

	/// <summary>
	/// GameRoom outlives this view, so every handler is removed to stop callbacks on a destroyed
	/// object; the activity view that a pending answer would have hidden is hidden here.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (GameRoom.Instance != null)
		{
			GameRoom.Instance.OnGetMyLeaderBoardSuccessFull -= OnGetMyLeaderBoardSuccess;
			GameRoom.Instance.OnGetMyLeaderBoardFail -= OnGetMyLeaderBoardFail;
			GameRoom.Instance.OnGetLeaderBoardFail -= OnGetLeaderBoardFail;
			GameRoom.Instance.OnGetLeaderBoardSuccess -= OnGetLeaderBoardSuccess;
			GameRoom.Instance.OnGetQuantityPlayersFail -= OnGetQuantityPlayersFail;
			GameRoom.Instance.OnGetQuantityPlayersSuccess -= OnGetQuantityPlayersSuccess;
			GameRoom.Instance.OnAvatarLoad -= OnAvatarLoad;
		}
		InputHelper.HideActivityView();
		for (int i = 0; i < topListPartitions.Count; i++)
		{
			topListPartitions[i].Clear();
		}
	}
}
