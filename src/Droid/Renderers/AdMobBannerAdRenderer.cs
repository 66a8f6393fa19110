/*
 * Supplies the Android native view for the shared banner ad control. When the element first
 * attaches and no native control exists yet, it builds one smart-banner AdView with the app's ad
 * unit id, starts loading an ad request tagged for child-directed treatment, and installs that
 * view as the native control.
 */
using MusicalBells.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using Android.Widget;
using Android.Gms.Ads;

[assembly: ExportRenderer(typeof(AdMobBannerAd), typeof(MusicalBells.Droid.Renderers.AdMobBannerAdRenderer))]
namespace MusicalBells.Droid.Renderers
{
    public class AdMobBannerAdRenderer : ViewRenderer<AdMobBannerAd, AdView>
    {
        string adUnitId = string.Empty;
        AdSize adSize = AdSize.SmartBanner;
        AdView adView;

        AdView CreateAdView()
        {
            // Returns the cached view so repeat calls never create or load a second ad.
            if (adView != null)
            {
                return adView;
            }

            adUnitId = App.AdMobBannerAdId;
            adView = new AdView(global::Xamarin.Forms.Forms.Context);
            adView.AdSize = adSize;
            adView.AdUnitId = adUnitId;
            LinearLayout.LayoutParams layoutParam = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent);
            adView.LayoutParameters = layoutParam;
            var adParams = new Android.OS.Bundle();
            // Sent as network extras for the AdMob adapter, alongside the child-directed tag on
            // the request.
            adParams.PutBoolean("is_designed_for_families", true);

            var requestbuilder = new AdRequest.Builder()
                .TagForChildDirectedTreatment(true)
                .AddNetworkExtrasBundle(Java.Lang.Class.FromType(typeof(Google.Ads.Mediation.Admob.AdMobAdapter)), adParams);
            var adRequest = requestbuilder.Build();

            adView.LoadAd(adRequest);
            return adView;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<AdMobBannerAd> e)
        {
            base.OnElementChanged(e);

            // Control stays null until SetNativeControl runs, so later element changes reuse the
            // existing view.
            if (Control == null)
            {
                CreateAdView();
                SetNativeControl(adView);
            }
        }
    }
}
