using UnityEngine;

public class LocalizationStyleStringMounter : MonoBehaviour
{
	[HideInInspector]public tk2dTextMesh textMesh;
	public string Style = string.Empty;
	// Use this for initialization
	public virtual void Start ()
	{
		Init();
	}
	
	public virtual void Init()
	{
		textMesh = GetComponent<tk2dTextMesh>();
		
		// With no current language yet, or no tk2d style of that name, the text keeps its existing font.
		if (InstancesManager.LocalizationManager.CurLocalization == null)
		{
			return;
		}

		Localizedtk2dStyle loc = InstancesManager.LocalizationManager.CurLocalization.GetItem(Style) as Localizedtk2dStyle;
		if (loc == null)
		{
			return;
		}
		
		tk2dFont font = loc.LocFont.LoadFont();
		
		if (font == null)
		{
			Debug.LogError("Cant load font "+loc.fontName);
		}
		else
		{
			textMesh.font = font.data;
			textMesh.MakePixelPerfect();
			// Commit pushes the font and scale changes to the rendered mesh.
			textMesh.Commit();
		}

	}
}
