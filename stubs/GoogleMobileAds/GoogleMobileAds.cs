// Stand-in: the namespace GoogleMobileAds.Common (Google Mobile Ads SDK) that src imports; nothing from it is used.
namespace GoogleMobileAds.Common
{
	public class GoogleMobileAds
	{
	}
}
