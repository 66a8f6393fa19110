// Stand-in for Google Play services (Android.Gms.Ads, Android.Gms.Common,
// Google.Ads.Mediation.Admob): no ad network; loading and showing an ad prints an "ad:" line.
using Android.App;
using Android.Content;
using Android.OS;
using StandIn;

namespace Android.Gms.Ads
{
	public static class MobileAds
	{
		/// <summary>
		/// Does nothing here; the real call starts the Mobile Ads SDK with the app id.
		/// </summary>
		public static void Initialize(Context context, string applicationCode) { }
	}

	public class AdSize
	{
		public static readonly AdSize SmartBanner = new AdSize();
	}

	public class AdRequest
	{
		internal bool ChildDirected;
		internal string Extras = "";

		public class Builder
		{
			readonly AdRequest request = new AdRequest();

			public Builder TagForChildDirectedTreatment(bool tagForChildDirectedTreatment)
			{
				request.ChildDirected = tagForChildDirectedTreatment;
				return this;
			}

			public Builder AddNetworkExtrasBundle(Java.Lang.Class adapterClass, Bundle networkExtras)
			{
				request.Extras += " " + networkExtras;
				return this;
			}

			public AdRequest Build() => request;
		}

		public override string ToString() => $"child-directed={ChildDirected}{Extras}";
	}

	public class AdView : Android.Views.ViewGroup
	{
		public AdView(Context context) : base(context) { }
		public AdSize AdSize { get; set; }
		public string AdUnitId { get; set; }
		public void LoadAd(AdRequest request) => Phone.Print($"ad: banner loaded, unit {AdUnitId}, {request}");
	}

	public abstract class AdListener
	{
		public virtual void OnAdClosed() { }
	}

	// The user closes a shown interstitial at once.
	public class InterstitialAd
	{
		public InterstitialAd(Context context) { }
		public string AdUnitId { get; set; }
		public AdListener AdListener { get; set; }
		public bool IsLoaded { get; private set; }

		public void LoadAd(AdRequest request)
		{
			// The ad loads at once and never fails here; a real interstitial loads in the
			// background over the network and can fail, leaving IsLoaded false.
			IsLoaded = true;
			Phone.Print($"ad: interstitial loaded, unit {AdUnitId}, {request}");
		}

		public void Show()
		{
			if (!IsLoaded)
				return;
			IsLoaded = false;
			Phone.Print("ad: interstitial shown");
			Phone.Current.Post(() => AdListener?.OnAdClosed());
		}
	}
}

namespace Google.Ads.Mediation.Admob
{
	public class AdMobAdapter { }
}

namespace Android.Gms.Common
{
	public static class ConnectionResult
	{
		public const int Success = 0;
	}

	public class GoogleApiAvailability
	{
		public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

		// What the phone's Play services answer; a test may set another status.
		public int Status { get; set; } = ConnectionResult.Success;

		public int IsGooglePlayServicesAvailable(Context context) => Status;

		public Dialog GetErrorDialog(Activity activity, int errorCode, int requestCode) =>
			new Dialog($"Google Play services: update needed (status {errorCode})");
	}
}
