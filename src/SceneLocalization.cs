/*
 * Applies the current localization to a tk2dSprite or a TextMesh, taken from the target component
 * itself or from a sibling on its GameObject, with a sprite taking precedence. Sprites get the
 * localized collection and sprite name and are made pixel perfect; text meshes get font, style,
 * size and text from a LocalizedString's style. The scene's main camera is cached in a static
 * field by the first instance to start.
 */
using UnityEngine;

public class SceneLocalization : BaseLocalization
{
	protected static Camera SceneCamera = null;

	protected override void Start()
	{
		if (SceneCamera == null)
		{
			SceneCamera = gameObject.SceneLayer().mainCamera;
		}
		base.Start();
	}

	protected override void OnLocalize(Component component)
	{
		if (component is tk2dSprite)
		{
			OnLocalize(component as tk2dSprite);
		}
		else if (component is TextMesh)
		{
			OnLocalize(component as TextMesh);
		}
		else
		{
			var sprite = component.GetComponent<tk2dSprite>();
			if (sprite != null)
			{
				OnLocalize(sprite);
			}
			else
			{
				var textMesh = component.GetComponent<TextMesh>();
				if (textMesh != null)
				{
					OnLocalize(textMesh);
				}
			}
		}
	}

	protected void OnLocalize(tk2dSprite sprite)
	{
		var locsprite = InstancesManager.LocalizationManager.CurLocalization.GetItem<Localizedtk2dSprite>(ID);
		if (locsprite != null)
		{
			var collection = locsprite.SpriteCollection;
			if (collection != null)
			{
				locsprite.UseSprite(sprite.gameObject);
				sprite.SetSprite(collection, locsprite.SpriteName);
				sprite.MakePixelPerfect();
			}
		}
		else
		{
			Debug.LogError(ID + ", doesn't exist!");
		}
	}

	protected void OnLocalize(TextMesh textMesh)
	{
		var locString = InstancesManager.LocalizationManager.CurLocalization.GetItem<LocalizedString>(ID);
		if (locString != null)
		{
			var locStyle = locString.style as LocalizedStyle;
			if (locStyle != null)
			{
				var locFont = locStyle.LocFont;
				if (locFont != null)
				{
					textMesh.font = locFont.UseFont(textMesh.gameObject);
					textMesh.fontStyle = locStyle.fontStyle;
					// Font size is multiplied by the retina scale while character size is divided
					// by it in orthographic view; for example, style size 20 at scale 2 gives
					// fontSize 40 and characterSize 5.
					textMesh.fontSize = (int)(locStyle.size * Platformer.CurRetinaScale);
					if (SceneCamera.orthographic)
					{
						textMesh.characterSize = 10.0f / Platformer.CurRetinaScale;
                    }
					textMesh.text = locString.text;
				}
			}
		}
		else
		{
			Debug.LogError(ID + ", doesn't exist!");
		}
	}
}
