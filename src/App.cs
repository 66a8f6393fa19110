using System;
using Xamarin.Forms;
using MusicalBells.Services;

namespace MusicalBells
{
    public class App : Application
    {
        // Placeholders: the real AdMob ids and the store's licence key are not part of this source.
        public static string AdMobAppId = "ADMOB_APP_ID";
        public static string AdMobBannerAdId = "ADMOB_BANNER_AD_ID";
        public static string AdMobInterstitialAdId = "ADMOB_INTERSTITIAL_AD_ID";
        public static string GooglePlayStoreLicenseKey = "";

        public const string PurchaseKeyRemoveAds = "RemoveAds";
        public const string PurchaseKeyNurseryRhymesEnabled = "NurseryRhymesEnabled";

        /// <summary>
        /// Shows the ads even on an ad-free install.
        /// </summary>
        public static bool ForceAds = false;

        public static double ScreenWidth;
        public static double ScreenHeight;
        public static bool LiteVersion;
        public static bool GooglePlayServicesUpToDate;
        public static IInAppBilling InAppBilling;
        public static IDeviceStorage Settings;
        public static Firebase.Analytics.FirebaseAnalytics FirebaseAnalytics;

        public App(Page mainPage)
        {
            MainPage = mainPage;
        }

        /// <summary>
        /// Connects billing, when there is any, and loads the product list once connected. The app
        /// runs on without billing when it cannot connect.
        /// </summary>
        protected override async void OnStart()
        {
            if (InAppBilling == null)
            {
                return;
            }

            InAppBilling.OnConnected += OnInAppBillingConnected;
            try
            {
                await InAppBilling.Connect();
            }
            catch (InAppBillingException)
            {
            }
        }

        async void OnInAppBillingConnected(object sender, EventArgs e)
        {
            try
            {
                await InAppBilling.LoadProductList();
            }
            catch (InAppBillingException)
            {
            }
        }
    }
}
