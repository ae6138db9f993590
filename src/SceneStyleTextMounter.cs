/*
 * Applies a localized style looked up by ID to a TextMesh, setting font, font style and size but
 * not the text, then raises OnLocalized so listeners can set the text. The target falls back to
 * the TextMesh on the same object, and setup stops without marking the component started if the
 * target or ID is missing. Orthographic checks use observeCamera when set, otherwise a static main
 * camera cached by the first instance to start.
 */
using UnityEngine;
using System;

public class SceneStyleTextMounter : BaseLocalization
{
	public Camera observeCamera;

	public event Action<SceneStyleTextMounter> OnLocalized;

	protected Camera curCamera
	{
		get
		{
			return (observeCamera == null) ? SceneCamera : observeCamera;
		}
	}

	protected static Camera SceneCamera = null;

	protected override void Start()
	{
		if (SceneCamera == null)
		{
			SceneCamera = gameObject.SceneLayer().mainCamera;
		}
		base.Start();
	}

	protected override void InitComponentAndID()
	{
		if (Target == null)
		{
			Target = GetComponent<TextMesh>();
		}

		if (Target == null)
		{
			Debug.LogWarning("Please, assign reference!     GameObject Name: " + gameObject.name);
			return;
		}
		if (string.IsNullOrEmpty(ID))
		{
			Debug.LogWarning("Please, assign ID! " + gameObject.name);
			return;
		}
		mStarted = true;
	}

	protected override void OnLocalize(Component component)
	{
		if (component is TextMesh)
		{
			OnLocalize(component as TextMesh);
		}
	}

	protected void OnLocalize(TextMesh textMesh)
	{
		var locStyle = InstancesManager.LocalizationManager.CurLocalization.GetItem<LocalizedStyle>(ID);
		if (locStyle != null)
		{
			var locFont = locStyle.LocFont;
			if (locFont != null)
			{
				textMesh.font = locFont.UseFont(textMesh.gameObject);
				textMesh.fontStyle = locStyle.fontStyle;
				textMesh.fontSize = (int)(locStyle.size * Platformer.CurRetinaScale);
				if (curCamera.orthographic)
				{
					textMesh.characterSize = 10.0f / Platformer.CurRetinaScale;
				}

				if (OnLocalized != null)
				{
					OnLocalized(this);
				}
			}
			else
			{
				Debug.LogError(ID + ", doesn't exist!");
			}
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		// Clearing the event drops listener references so they are not held after destruction.
		OnLocalized = null;
	}
}
