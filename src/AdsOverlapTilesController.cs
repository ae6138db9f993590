/*
 * Keeps a bottom-left banner ad only while no tile on screen would sit under it. Awake sizes the
 * banner rectangle in pixels and hooks the zoomer's move and zoom events, each of which reruns
 * Check. ShowBanner and HideBanner turn the banner on or off for the game, and both Check and
 * ShowBanner use CanShowBanner to test each tile's projected rectangle against the banner's.
 */
using UnityEngine;

public class AdsOverlapTilesController : MonoBehaviourExSingleton<AdsOverlapTilesController>
{
	public Mahjong Mahjong;
	public Camera Camera;
	public OrthoCameraZoomer Zoomer;

	private bool isBannerRealActive;
	private Rect bannerRect;
	public float dpi;
	private float bannerWidth;
	private float bannerHeight;
	private float referenceWidth;

	protected override void Awake()
	{
		base.Awake();
		AdsOverlapTilesController.instance = this;
		dpi = Screen.dpi;
		// The banner is 320 by 50 units scaled by dpi/160 rounded to a whole number; at 480 dpi
		// the factor is 3, giving 960 by 150 pixels.
		bannerWidth = 320 * (int)Mathf.Round(dpi / 160f);
		bannerHeight = 50 * (int)Mathf.Round(dpi / 160f);
		referenceWidth = (int) (750f / Screen.height*Screen.width);
		bannerRect = new Rect(0, 0, bannerWidth, bannerHeight);
		Zoomer.OnMove += OnMove;
		Zoomer.OnZoom += OnZoom;
	}

	private void OnZoom(float current, float min, float max)
	{
		Check();
	}

	private void OnMove(Vector2 position)
	{
		Check();
	}

	private void Check()
	{
		if (!Mahjong.IsBannerActive) return;

		bool wasActive = isBannerRealActive;
		// The ad manager is called only when this result flips, so repeated zoom or move events
		// don't re-show a visible banner.
		isBannerRealActive = CanShowBanner() && MahjongViewController.CanShowBanner;

		if (isBannerRealActive != wasActive)
		{
			if (isBannerRealActive)
			{
				InstancesManager.AdsManager.ShowAvailableBanner(AdsManager.BannerAdPosition.BottomLeft);
			}
			else
			{
				InstancesManager.AdsManager.HideAvailableBanner();
			}
		}
	}

	private bool CanShowBanner(bool debug = false)
	{
		// A tile is 75 by 61 reference units, centred on its projected point; at zoom 100 on a
		// 1500-pixel-high screen its height is 150 pixels.
		float baseTileHeight = 75f * Zoomer.CurrentZoom / 100f / 750f * Screen.height;
		float baseTileWidth = 61f * Zoomer.CurrentZoom / 100f / referenceWidth * Screen.width;

		var tiles = PlayerController.Instance.Layout.Tiles;
		var tileRect = new Rect(0, 0, baseTileWidth, baseTileHeight);
		for (int i = 0; i < tiles.Count; i++)
		{
			var tile = tiles[i];
			var point = Camera.WorldToScreenPoint(tile.Vision.transform.position);

			tileRect.x = point.x - baseTileWidth/2;
			tileRect.y = point.y - baseTileHeight/2;
			
			if (bannerRect.Overlaps(tileRect))
			{
				return false;
			}
		}
		return true;
	}

	public void ShowBanner()
	{
		if (global::Mahjong.WithoutAds) return;

		global::Mahjong.Instance.IsBannerActive = true;
		PlayerController.Instance.PlayerInfo.adsWasShown = true;
		isBannerRealActive = CanShowBanner();
		if (MahjongViewController.CanShowBanner && isBannerRealActive)
		{
			InstancesManager.AdsManager.ShowAvailableBanner(AdsManager.BannerAdPosition.BottomLeft);
		}
	}

	public void HideBanner()
	{
		if (global::Mahjong.WithoutAds) return;

		global::Mahjong.Instance.IsBannerActive = false;
		if (isBannerRealActive)
		{
			InstancesManager.AdsManager.HideAvailableBanner();
		}
	}
}
