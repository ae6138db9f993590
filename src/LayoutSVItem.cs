/*
 * One layout tile in the new-game menu. Init fills its localized name and sprite and shows the
 * Unselection object when locked is true. Select and UnSelect toggle the highlight, and a click
 * passes the tile's id to the owning NewGameView's Select.
 */
using UnityEngine;


public class LayoutSVItem : MonoBehaviourEx {

    public UILabel LayoutName;
    public UISprite LayoutImage;
    public GameObject Selection;
    public GameObject Unselection;

    private int id;

    public void Init(int id, string layerLocalizationID, string spriteName, bool locked = false) {
        this.id = id;
        LayoutName.text = LocalizationManager.GetLocalizedString(layerLocalizationID, true);
        LayoutImage.spriteName = spriteName;
        Unselection.SetActive(locked);
    }

    public void Select() {
        Selection.SetActive(true);
    }

    public void UnSelect() {
        Selection.SetActive(false);
    }

    public void Unlock() {
        Unselection.SetActive(false);
    }

    public void OnItemClick() {
        (this.ViewController as NewGameView).Select(id);
    }
}
