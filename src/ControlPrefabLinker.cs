/*
 * Instantiates a prefab under this object and treats its widget as the loaded control. It can size
 * the control to this widget, center and offset it, and set its depth. Listeners are told once it
 * is ready. When autoLoad is set, Start calls Link; Link(GameObject) swaps the prefab first. Each
 * successful Link destroys the control loaded before.
 */
using System;
using UnityEngine;

public class ControlPrefabLinker : MonoBehaviourEx
{
	public GameObject prefab;
	public bool autoLoad;

	public bool fitToParent = true;
	public bool fitWidth = true;
	public bool fitHeight = true;
	public bool centerInParent = true;
	public Vector3 offset = Vector3.zero;
	public bool bringForward = false;
	
	public event Action<UIWidget> OnControlWasLoaded;

	protected UIWidget loadedControl;
	public UIWidget LoadedControl {get {return loadedControl;} }

	void Start()
	{
		if (autoLoad)
		{
			Link();
		}
	}

	public bool Link(GameObject replacementPrefab)
	{
		if(replacementPrefab == null)
		{
			return false; 
		}
		// The check runs before prefab is overwritten, so a prefab without a widget leaves the
		// current prefab unchanged.
		if(replacementPrefab.UIWidget() == null)
		{
			return false;
		}
		prefab = replacementPrefab;
		return Link();
	}
	
	public bool Link()
	{
		GameObject loadedControlObject = Instantiate(prefab);

		if(loadedControlObject == null)
		{
			return false; 
		}

		loadedControlObject.name = prefab.name;
		// make sure our current position is retained: 
		Vector3 currentPosition = loadedControlObject.transform.localPosition;
		// Reparenting can alter the local position, so the value captured before it is restored
		// afterwards.
		loadedControlObject.transform.parent = transform;
		loadedControlObject.transform.localScale = Vector3.one;
		loadedControlObject.transform.localPosition = currentPosition;

		if(loadedControl != null)
		{
			// Now destroy the old version
			Destroy(loadedControl.gameObject);
		}

		// Grab the widget
		loadedControl = loadedControlObject.UIWidget();
		if(fitToParent) 
		{
			UIWidget thisWidget = UIWidget;
			loadedControl.SetDimensions(fitWidth ? thisWidget.width : loadedControl.width, fitHeight ? thisWidget.height : loadedControl.height);
			loadedControl.ResetAnchors();
		}
		
		
		if(centerInParent) 
		{
			// Places the rect's center on the parent origin. With pivotOffset (0,0), width 100 and
			// height 40 this gives (-50,-20,0); with a centered pivot it gives (0,0,0).
			loadedControl.transform.localPosition = new Vector3((loadedControl.pivotOffset.x - 0.5f) * loadedControl.width, (loadedControl.pivotOffset.y - 0.5f) * loadedControl.height, 0);
		}

		loadedControlObject.transform.localPosition += offset;

		loadedControl.UpdateAnchors();

		if(bringForward)
		{
			// Bring in the depth of the parent panel:
			UIPanel parentPanel = gameObject.UIPanelAsParent();
			if(parentPanel != null)
			{
				UIPanel[] panels = loadedControl.GetComponentsInChildren<UIPanel>();
				for(int i = 0; i < panels.Length; i++)
				{
					// Child panel depths are shifted by the parent panel depth so they stack above
					// it.
					panels[i].depth += parentPanel.depth;
				}
				
				UIWidget[] widgets = loadedControl.GetComponentsInChildren<UIWidget>();
				for(int i = 0; i < widgets.Length; i++)
				{
					widgets[i].depth += UIWidget.depth;
				}
			}
		}
		else
		{
			loadedControl.depth = UIWidget.depth;
		}

		loadedControl.MakePixelPerfect();

		if (OnControlWasLoaded != null){OnControlWasLoaded(loadedControl);}
	
		return true;
	}
}
