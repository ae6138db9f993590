/*
 * Lets the player pick a saved game to load, grouped by layout. Init takes the save codes and
 * their dates from PlayerInfo and the layer list from the game state. A save belongs to a layout
 * when its first three characters equal the layout id. Select fills pooled LayoutLine rows with
 * that layout's saves, and the arrows step to the nearest layout that has saves. OnLoadClick
 * passes the chosen row's code to OnLoad, then closes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class LoadLayoutView : MahjongViewController, IBackButtonProcessor {
    public event Action<string> OnLoad;
    public GameObject LinePrefab;

    public UISprite LeftArrow;
    public UISprite RightArrow;
    public UIScrollView ScrollView;
    public UIGrid Grid;
    public UILabel LayoutName;
    public UISprite LayoutSprite;    

    /// <summary>
    /// Index into the layer list model's parallel lists (ids, names, sprites) of the layout being
    /// shown.
    /// </summary>
    private int selected = 0;
    /// <summary>
    /// Index of the highlighted row in lineList, or -1 when the shown layout has no row.
    /// </summary>
    private int selectedLine = 0;
    private LayerListModel layerListModel;
    /// <summary>
    /// Row pool reused across Select calls: rows are added only when more are needed, and extra
    /// ones are hidden rather than removed.
    /// </summary>
    private List<LayoutLine> lineList = new List<LayoutLine>();

    /// <summary>
    /// Parallel lists: codeDateList[i] is the date of codeList[i], so both are read with the same
    /// index.
    /// </summary>
    private List<string> codeList;
    private List<DateTime> codeDateList;

    public override void Init() {
        codeList = Singleton<PlayerController>.Instance.PlayerInfo.Saves;
        codeDateList = Singleton<PlayerController>.Instance.PlayerInfo.SavesDates;
        layerListModel = CurrentGameState.Instance.GetModel<LayerListModel>("Layers.LayerListModel");

        selected = 0;
        selectedLine = -1;
        // Starts on the first layout that has a save; with no saves nothing is selected (no line,
        // so Load loads nothing) and the arrows keep their prefab state.
        while (selected < layerListModel.layerNames.Count) {
            if (CanSelect(selected)) {
                Select(selected);
                break;
            }
            selected++;
        }

        base.Init();
    }

    /// <summary>
    /// Grey unless some earlier layout has a save; with selected 0 the loop never runs and the
    /// arrow stays grey.
    /// </summary>
    private void RefreshLeftArrow() {
        LeftArrow.color = Color.grey;
        for (int i = selected - 1; i >= 0; i--) {
            if (CanSelect(i)) {
                LeftArrow.color = Color.white;
                break;
            }
        }
    }

    private void RefreshRightArrow() {
        RightArrow.color = Color.grey;
        for (int i = selected + 1; i < layerListModel.layerNames.Count; i++) {
            if (CanSelect(i)) {
                RightArrow.color = Color.white;
                break;
            }
        }
    }

    /// <summary>
    /// Scans every save code, so each code needs at least three characters or Substring(0, 3)
    /// throws.
    /// </summary>
    private bool CanSelect(int selectNum) {
        string layerId = layerListModel.layerIDs[selectNum];
        for (int i = 0; i < codeList.Count; i++) {
            if (layerId == codeList[i].Substring(0, 3)) {
                return true;
            }
        }
        return false;
    }

    private void Select(int selectNum) {

        // Row 0 is the first row filled, so it starts out highlighted.
        selectedLine = 0;

        LayoutName.text = LocalizationManager.GetLocalizedString(layerListModel.layerLocalizationIDs[selectNum], true);
        LayoutSprite.spriteName = layerListModel.spriteNames[selectNum];

        string layerId = layerListModel.layerIDs[selectNum];

        Grid.GetChildList().Clear();
        ScrollView.ResetPosition();
        int count = 0;
        for (int i = 0; i < codeList.Count; i++) {
            // Walks codeList from the end, so the last-stored save gets row 0; e.g. with this
            // layout's codes at indexes 2 and 5, row 0 shows index 5 and row 1 shows index 2.
            if (layerId == codeList[codeList.Count - 1 - i].Substring(0, 3)) {
                count++;
                // A new row is created only when the pool is smaller than the number of rows
                // needed so far.
                if (lineList.Count < count) {
                    LayoutLine line = Instantiate(this.LinePrefab, this.Grid.transform).GetComponent<LayoutLine>();
                    line.transform.localPosition = Vector3.zero;
                    line.transform.localScale = Vector3.one;
                    lineList.Add(line);
                }
                lineList[count - 1].Init(codeList[codeList.Count - 1 - i], codeDateList[codeList.Count - 1 - i], count - 1);
                if (count - 1 == selectedLine) {
                    lineList[selectedLine].Select();
                }
            }
        }
        // With no saves for this layout there is no row to load, so OnLoadClick only closes.
        if (count == 0) {
            selectedLine = -1;
        }
        // Hides rows left over from a layout with more saves, e.g. 5 pooled rows and 2 saves hide
        // rows 2 to 4.
        while (count < lineList.Count) {
            lineList[count].Hide();
            count++;
        }

        Grid.Reposition();
        ScrollView.ResetPosition();
        RefreshLeftArrow();
        RefreshRightArrow();
    }

    /// <summary>
    /// Jumps to the nearest earlier layout with a save and skips those without; if none exists, the
    /// selection stays put.
    /// </summary>
    public void OnLeftClick() {
        if (selected == 0) {
            return;
        }
        for (int i = selected - 1; i >= 0; i--) {
            if (CanSelect(i)) {
                selected = i;
                Select(selected);
                break;
            }
        }
    }

    public void OnRightClick() {
        // Mirror of OnLeftClick: jumps to the nearest later layout with a save.
        if (selected == this.layerListModel.layerIDs.Count - 1) {
            return;
        }
        for (int i = selected + 1; i < layerListModel.layerIDs.Count; i++) {
            if (CanSelect(i)) {
                selected = i;
                Select(selected);
                break;
            }
        }
    }

    public override void OnBackButton() {
        Close();
    }

    public void OnLoadClick() {
        // OnLoad fires only when a row is chosen, but the window closes either way.
        if (OnLoad != null && selectedLine > -1) {
            OnLoad(this.lineList[selectedLine].Code);
        }
        Close();
    }

    /// <summary>
    /// Requires a current row, because selectedLine indexes lineList before it is replaced.
    /// </summary>
    public void SelectLine(int id) {
        lineList[selectedLine].DeSelect();
        selectedLine = id;
        lineList[selectedLine].Select();
    }
}
