using UnityEngine;

/// <summary>
/// Engine-wide types shared by every game that runs on the core managers.
/// </summary>
public static class CoreEngine
{
	/// <summary>
	/// Values the managers read at start, and the hooks that bring the managers up in stages. A game
	/// supplies its own subclass through GameEntry.CreateGameSettings.
	/// </summary>
	public class Settings
	{
		public bool blockOrientation = false;
		public bool blockOrientationOn43 = false;
		public bool useWebStorage = false;
		public bool useSharedWebStorage = false;
		public float windowShowHideTime = 0.3f;
		public string androidPublicKey = string.Empty;
		public string productName = string.Empty;
		public int performanceFrameRate = 60;
		public int ecoFrameRate = 30;

		protected bool isMainScene = false;

		/// <summary>
		/// True when the core came up in the boot scene ("MainScene…") rather than in a scene opened
		/// directly.
		/// </summary>
		public bool IsMainScene
		{
			get { return isMainScene; }
		}

		/// <summary>
		/// Runs once per run, before any stage hook; loading runs at full frame rate.
		/// </summary>
		public virtual void ApplyDefaults()
		{
			Application.targetFrameRate = performanceFrameRate;
		}

		/// <summary>
		/// After input, layers and windows exist: texts come first, then the current player's saved
		/// state (so CurrentGameState.Instance is ready once the instance manager exists), then the
		/// base stage.
		/// </summary>
		public virtual void OnCoreInit(bool isMainScene)
		{
			this.isMainScene = isMainScene;
			InstancesManager.LocalizationInit();
			InstancesManager.PlayersManager.Players.CurrentPlayer.Load();
			InstancesManager.BaseInit();
		}

		/// <summary>
		/// After audio and levels exist; brings up the remaining services.
		/// </summary>
		public virtual void OnBaseInit()
		{
			InstancesManager.FullInit();
		}

		/// <summary>
		/// After achievements, social, products, ads and push exist.
		/// </summary>
		public virtual void OnFullInit()
		{
			Debug.Log(productName + " core is up" + (isMainScene ? " (main scene)" : string.Empty));
		}

		/// <summary>
		/// A fresh payload object for a gift request read from the social network.
		/// </summary>
		public virtual SocialManager.GiftRequestData GetGiftRequestData()
		{
			return new SocialManager.GiftRequestData();
		}

		/// <summary>
		/// Builds the Loading window and returns its loading controller, or null when the window or
		/// the controller does not exist (levels then load without a fade).
		/// </summary>
		public virtual LoadingViewController GetLoadingScreen()
		{
			var reference = InstancesManager.WindowsManager.CreateWindow(new LoadingWindowStarter());
			if (reference == null || reference.View == null)
			{
				return null;
			}
			var loading = reference.View.GetComponent<LoadingViewController>();
			if (loading == null)
			{
				loading = reference.View.GetComponentInChildren<LoadingViewController>(true);
			}
			return loading;
		}
	}
}
