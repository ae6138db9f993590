using System;
using UnityEngine;

/// <summary>
/// The Loading window's cover: fades the window's panel in over ShowTime before a level loads
/// (then OnShown lets LevelsManager load it) and out once the level is up (then OnHidden ends the
/// loading). The window is shown at once above every other window, with its input blocker, and
/// removed when the cover has faded out; the next load makes a new one.
/// </summary>
public class LoadingScreenView : LoadingViewController
{
	private int fadeTweenId = -1;

	protected ViewController Window
	{
		get { return GetComponent<ViewController>(); }
	}

	protected override void StartShow()
	{
		if (isVisible)
		{
			return;
		}
		base.StartShow();
		Window.ShowImmediate();
		Fade(0f, 1f, OnShown);
	}

	public override void HideLoading()
	{
		Fade(cachedPanel.alpha, 0f, () =>
		{
			OnHidden();
			Window.DestroyWindow(false);
		});
	}

	private void Fade(float from, float to, Action onComplete)
	{
		if (fadeTweenId != -1)
		{
			LeanTween.cancel(gameObject, fadeTweenId, false);
		}
		cachedPanel.alpha = from;
		fadeTweenId = LeanTween.value(gameObject, alpha => { cachedPanel.alpha = alpha; }, from, to, ShowTime).setOnComplete(() =>
		{
			fadeTweenId = -1;
			onComplete();
		}).uniqueId;
	}
}
