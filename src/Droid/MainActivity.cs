/*
 * Boots the Android host for the Xamarin.Forms app. OnCreate initializes Forms and AdMob, maps
 * each scale note to a raw sound resource, wraps the launch page in a navigation page without a
 * bar, and fills the static App settings (screen size, storage, analytics, billing) before loading
 * the App. It then records whether Google Play services are usable. OnDestroy disconnects billing,
 * and OnActivityResult hands activity results to the billing object.
 */
using System.Collections.Generic;

using Android.App;
using Android.Content.PM;
using Android.Gms.Ads;
using Android.Content;
using Android.Gms.Common;
using Android.OS;
using Xamarin.Forms.Platform.Android;

using MusicalBells.Droid.Services;
using MusicalBells.Pages;
using MusicalBells.Services;

namespace MusicalBells.Droid {
    [Activity(Label = "Musical Bells",
              MainLauncher = true,
              ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize,
              ScreenOrientation = ScreenOrientation.Landscape,
              Icon = "@drawable/icon", Theme = "@style/splashscreen")]
    public class MainActivity : FormsApplicationActivity {
        private App mApp;

        protected override void OnCreate(Bundle bundle) {
            Window.RequestFeature(Android.Views.WindowFeatures.ActionBar);
            SetTheme(Android.Resource.Style.ThemeHoloLight);

            // Forms.Init runs after base.OnCreate and before any Forms page below is built.
            base.OnCreate(bundle);
            Xamarin.Forms.Forms.Init(this, bundle);

            // Initialize AdMob.
            MobileAds.Initialize(ApplicationContext, App.AdMobAppId);

            // Note sound resources.
            var physicalScaleNoteSoundIds = new Dictionary<Scale, object>() {
                {Scale.C5, Resource.Raw.C5},
                {Scale.D5, Resource.Raw.D5},
                {Scale.E5, Resource.Raw.E5},
                {Scale.F5, Resource.Raw.F5},
                {Scale.G5, Resource.Raw.G5},
                {Scale.A6, Resource.Raw.A6},
                {Scale.B6, Resource.Raw.B6},
            };

            var launchPage = new FreeLaunchPage(physicalScaleNoteSoundIds);
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(launchPage, false);
            var mainPage = new Xamarin.Forms.NavigationPage(launchPage);

            // Get screen size.
            var metrics = Resources.DisplayMetrics;
            var x = metrics.WidthPixels;
            var y = metrics.HeightPixels;
            var density = metrics.Density;

            // Converts pixels to density-independent units, e.g. 1920 px at density 3 gives (1920
            // - 0.5) / 3 ≈ 639.83.
            App.ScreenWidth = (x - 0.5) / density;
            App.ScreenHeight = (y - 0.5) / density;
            App.Settings = new DeviceStorage();
            App.FirebaseAnalytics = Firebase.Analytics.FirebaseAnalytics.GetInstance(this);

            // An InAppBillingException here is swallowed, so startup continues and
            // App.InAppBilling keeps whatever value it had.
            try {
                App.InAppBilling = new InAppBilling();
            } catch (InAppBillingException) {
            }

            mApp = new App(mainPage);
            // LiteVersion is set after the App is constructed but before LoadApplication starts
            // it.
            App.LiteVersion = true;

            LoadApplication(mApp);

            // Runs after LoadApplication, so the App exists when the flag is stored.
            App.GooglePlayServicesUpToDate = CheckGooglePlayServices();
        }

        protected override void OnDestroy() {
            try {
                // An InAppBillingException from the check or the disconnect is ignored, so
                // base.OnDestroy still runs.
                if (App.InAppBilling.IsConnected) {
                    App.InAppBilling.Disconnect();
                }
            } catch (InAppBillingException) {
            }

            base.OnDestroy();
        }

        private bool CheckGooglePlayServices() {
            var status = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);
            if (status != ConnectionResult.Success) {
                // Shows the platform's error dialog with request code 1 and reports the services
                // as unavailable.
                GoogleApiAvailability.Instance.GetErrorDialog(this, status, 1).Show();
                return false;
            } else {
                return true;
            }
        }

        protected override void OnActivityResult(int requestCode,
                                                 Result resultCode,
                                                 Intent data) {
            base.OnActivityResult(requestCode, resultCode, data);
            var inAppBilling = App.InAppBilling as InAppBilling;
            // Every result is forwarded, whatever its request code, and the billing object handles
            // it.
            inAppBilling.BuyProductActivityResult(requestCode, resultCode, data);
        }
    }
}
