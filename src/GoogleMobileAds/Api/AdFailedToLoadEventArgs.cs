/*
 * Event arguments that carry a text message when an ad fails to load.
 */
using GoogleMobileAds.Common;
using System;
namespace GoogleMobileAds.Api{
	public class AdFailedToLoadEventArgs : EventArgs{
		public string Message { get; set; }
	}
}
