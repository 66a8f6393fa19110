/*
 * Builds a song menu whose taps each push a MusicPage for one song, or for no song from the
 * free-form button, and every page shares one Player built from the note resource map passed in.
 * Purchase state is held in three flag properties, and each setter calls UpdateRemoveAdVisibility,
 * which takes RemoveAdsButton out of the layout on the UI thread. OnAppearing restores two of the
 * flags from App.Settings. The unlock handlers call UnlockSongs, which finds a product by id in
 * App.InAppBilling, buys it, logs the outcome to Firebase Analytics and alerts on failure. The
 * handlers then set the flag and, for two of the packs, save it to App.Settings.
 */
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Android.OS;

using MusicalBells.Services;
using MusicalBells.Songs;

using System;

using Firebase.Crash;
using global::Android.Content;
using MusicalBells.Views;

namespace MusicalBells.Pages
{
    public partial class FreeLaunchPage : ContentPage
    {
        /// <summary>
        /// Kept so the same map built by the caller feeds the Player below; the value type is
        /// object, so nothing here reads the entries.
        /// </summary>
        Dictionary<Scale, object> NoteResMap;
        /// <summary>
        /// Created once in the constructor and handed to every MusicPage this page opens, so all
        /// songs play through the same instance.
        /// </summary>
        Songs.Player Player;

        protected bool _NurseryRhymesEnabled;
        public bool NurseryRhymesEnabled
        {
            get { return _NurseryRhymesEnabled; }
            // The setter refreshes the remove-ads button on every assignment, even when the value
            // is unchanged, so restoring settings in OnAppearing also updates the layout.
            set { _NurseryRhymesEnabled = value; UpdateRemoveAdVisibility(); }
        }

        protected bool _AdFree;
        public bool AdFree
        {
            get { return _AdFree; }
            // Like NurseryRhymesEnabled, either flag being true is enough for
            // UpdateRemoveAdVisibility to drop the button.
            set { _AdFree = value; UpdateRemoveAdVisibility(); }
        }

        protected bool _WinterHolidayEnabled;
        public bool WinterHolidayEnabled
        {
            get { return _WinterHolidayEnabled; }
            // Within this class it is set by OnUnlockWinterHoliday, and UpdateRemoveAdVisibility
            // does not read it, so the button's visibility does not depend on it.
            internal set { _WinterHolidayEnabled = value; UpdateRemoveAdVisibility(); }
        }

        public FreeLaunchPage(Dictionary<Scale, object> noteResMap)
        {
            InitializeComponent();

            NoteResMap = noteResMap;
            Player = new Songs.Player(NoteResMap);

            // TwinkleButton and FreeFormButton get tap recognizers, while the five song buttons
            // below are wired through their own Tapped events.
            TapGestureRecognizer twinkleTap = new TapGestureRecognizer();
            twinkleTap.Tapped += TwinkleTapped;
            TwinkleButton.GestureRecognizers.Add(twinkleTap);

            TapGestureRecognizer freeFormTap = new TapGestureRecognizer();
            freeFormTap.Tapped += FreeFormTapped;
            FreeFormButton.GestureRecognizers.Add(freeFormTap);

            HickoryButton.Tapped += HickoryTapped;
            MaryButton.Tapped += MaryTapped;
            WeaselButton.Tapped += WeaselTapped;
            LavenderButton.Tapped += LavenderTapped;
            BillyButton.Tapped += BillyTapped;

            // RemoveAdsButton starts the ad-free purchase; once removed from FreeStackLayout it
            // can no longer be tapped.
            TapGestureRecognizer removeAdsTap = new TapGestureRecognizer();
            removeAdsTap.Tapped += OnUnlockAdFree;
            RemoveAdsButton.GestureRecognizers.Add(removeAdsTap);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            try
            {
                // Each key is read only if present, so a fresh install keeps the default false
                // flags.
                if (App.Settings.Contains(App.PurchaseKeyRemoveAds))
                {
                    // Stored values come from true.ToString(), which is "True" and parses back to
                    // true; any text that Boolean.Parse rejects throws FormatException.
                    AdFree = Boolean.Parse(App.Settings[App.PurchaseKeyRemoveAds]);
                }

                if (App.Settings.Contains(App.PurchaseKeyNurseryRhymesEnabled))
                {
                    NurseryRhymesEnabled = Boolean.Parse(App.Settings[App.PurchaseKeyNurseryRhymesEnabled]);
                }
            }
            catch (Exception)
            {

            }
        }

        void UpdateRemoveAdVisibility()
        {
            // Runs the check on the UI thread because the flag setters can be reached from async
            // purchase continuations as well as from OnAppearing.
            ThreadHelper.RunOnUiThread(() => {
                // When App.ForceAds is true the button is kept regardless of any purchase.
                if (!App.ForceAds)
                {
                    if (AdFree || NurseryRhymesEnabled)
                    {
                        // The Contains check makes repeated calls harmless; nothing here adds the
                        // button back, so once removed it stays gone for this page instance.
                        if (FreeStackLayout.Children.Contains(RemoveAdsButton))
                        {
                            FreeStackLayout.Children.Remove(RemoveAdsButton);
                        }
                    }
                }
            });
        }

        async void OnUnlockNurseryRhymes(object sender, EventArgs e)
        {
            if( await UnlockSongs("nurseryrhymes") )
            {
                NurseryRhymesEnabled = true;
                // Saved as "True" so OnAppearing restores the flag the next time the page shows.
                App.Settings[App.PurchaseKeyNurseryRhymesEnabled] = true.ToString();
            }
        }

        async void OnUnlockAdFree(object sender, EventArgs e)
        {
            Bundle bundle = new Bundle();
            // Logged as a BeginCheckout event before the purchase starts, so an attempt is
            // recorded even when UnlockSongs fails.
            bundle.PutString("Product", "RemoveAds");
            App.FirebaseAnalytics.LogEvent(Firebase.Analytics.FirebaseAnalytics.Event.BeginCheckout, bundle);

            if (await UnlockSongs("adfree"))
            {
                AdFree = true;
                App.Settings[App.PurchaseKeyRemoveAds] = true.ToString();
            }
        }

        async void OnUnlockWinterHoliday(object sender, EventArgs e)
        {
            if( await UnlockSongs("winterholiday") )
            {
                WinterHolidayEnabled = true;
            }
        }

        /// <summary>
        /// Returns true when BuyProduct completes or reports the product as already owned; every
        /// other path logs, alerts and returns false. songPack must equal a product Id exactly.
        /// </summary>
        protected async System.Threading.Tasks.Task<bool> UnlockSongs(string songPack)
        {
            IProduct product = null;
            try
            {
                string log;

                // Without a loaded product list there is nothing to search, so the user is told
                // either to update Google Play Services or to retry, depending on
                // App.GooglePlayServicesUpToDate.
                if (!App.InAppBilling.ProductListLoaded)
                {
                    Bundle bundle = new Bundle();
                    bundle.PutString("Product", "RemoveAds");
                    bundle.PutString("Status", "failed");
                    bundle.PutString("Message", "Product list not loaded");
                    bundle.PutBoolean("GooglePlayServicesUpToDate", App.GooglePlayServicesUpToDate);
                    App.FirebaseAnalytics.LogEvent("Purchase", bundle);

                    if (!App.GooglePlayServicesUpToDate)
                    {
                        await DependencyService.Get<IPrompt>().Alert(null, "Please update Google Play Services and restart Musical Bells");
                    }
                    else
                    {
                        await DependencyService.Get<IPrompt>().Alert(null, "There was an issue connecting - please try again.");
                    }
                    return false;
                }

                // log collects every Id checked, each followed by a comma, so the failure message
                // can list what was available.
                log = "";
                foreach(var p in App.InAppBilling.Products)
                {
                    log += string.Format("{0},", p.Id);
                    // A linear scan stops at the first Id that compares equal. For example, with
                    // songPack "adfree" and products "nurseryrhymes" and "winterholiday", no match
                    // is found and log ends as "nurseryrhymes,winterholiday,".
                    if( p.Id.CompareTo(songPack) == 0)
                    {
                        product = p;
                        break;
                    }
                }

                if (product == null)
                {
                    Bundle bundle = new Bundle();
                    bundle.PutString("Product", "RemoveAds");
                    bundle.PutString("Status", "failed");
                    bundle.PutString("Message", string.Format("Can't find product. Looking for {0} in {1}", songPack, log));
                    bundle.PutBoolean("GooglePlayServicesUpToDate", App.GooglePlayServicesUpToDate);
                    App.FirebaseAnalytics.LogEvent("Purchase", bundle);
                    if (!App.GooglePlayServicesUpToDate)
                    {
                        await DependencyService.Get<IPrompt>().Alert(null, "Please update Google Play Services and restart Musical Bells");
                    }
                    else
                    {
                        await DependencyService.Get<IPrompt>().Alert(null, "Can't find product. Contact support");
                    }
                    return false;
                }

                // The inner try handles only errors from BuyProduct and its success logging; the
                // outer catches cover the earlier lookup steps.
                try
                {
                    await App.InAppBilling.BuyProduct(product);
                    Bundle bundle = new Bundle();
                    bundle.PutString("Product", "RemoveAds");
                    bundle.PutString("Status", "success");
                    App.FirebaseAnalytics.LogEvent("Purchase", bundle);
                    return true;
                }
                catch (InAppBillingAlreadyOwnedException)
                {
                    Bundle bundle = new Bundle();
                    bundle.PutString("Product", "RemoveAds");
                    bundle.PutString("Status", "alreadyOwned");
                    App.FirebaseAnalytics.LogEvent("Purchase", bundle);
                    return true;
                }
                catch (InAppBillingException e)
                {
                    Bundle bundle = new Bundle();
                    bundle.PutString("Product", "RemoveAds");
                    bundle.PutString("Status", "failed");
                    bundle.PutString("Message", string.Format("InAppBillingException: {0}", e.Message));
                    bundle.PutString("StackTrace", e.StackTrace);
                    bundle.PutBoolean("GooglePlayServicesUpToDate", App.GooglePlayServicesUpToDate);
                    App.FirebaseAnalytics.LogEvent("Purchase", bundle);
                    if (!App.GooglePlayServicesUpToDate)
                    {
                        await DependencyService.Get<IPrompt>().Alert(null, "Please update Google Play Services and restart Musical Bells");
                    }
                    else
                    {
                        await DependencyService.Get<IPrompt>().Alert(null, "Purchase was unsuccessful, please try again.");
                    }
                    return false;
                }

            }
            catch (InAppBillingException e)
            {
                Bundle bundle = new Bundle();
                bundle.PutString("Product", "RemoveAds");
                bundle.PutString("Status", "failed");
                bundle.PutString("Message", string.Format("InAppBillingException: {0}", e.Message));
                bundle.PutString("StackTrace", e.StackTrace);
                bundle.PutBoolean("GooglePlayServicesUpToDate", App.GooglePlayServicesUpToDate);
                App.FirebaseAnalytics.LogEvent("Purchase", bundle);
                if (!App.GooglePlayServicesUpToDate)
                {
                    await DependencyService.Get<IPrompt>().Alert(null, "Please update Google Play Services and restart Musical Bells");
                }
                else
                {
                    await DependencyService.Get<IPrompt>().Alert(null, string.Format("Not connected: {0}", e.Message));
                }
            }
            catch (System.Exception e)
            {
                FirebaseCrash.Report(e);
                if (!App.GooglePlayServicesUpToDate)
                {
                    await DependencyService.Get<IPrompt>().Alert(null, "Please update Google Play Services and restart Musical Bells");
                }
                else
                {
                    await DependencyService.Get<IPrompt>().Alert(null, "Error unlocking, please try again");
                }
            }

            return false;
        }

        protected void ShowAd()
        {

        }

        /// <summary>
        /// Shared by all seven tap handlers. It is set before PushAsync and cleared after the push
        /// finishes, so a second tap on any button while a page is being pushed is ignored.
        /// </summary>
        private bool LaunchingPage = false;
        protected async void HickoryTapped(object sender, EventArgs args)
        {
            // ShowAd is called whenever NurseryRhymesEnabled is false, even when the LaunchingPage
            // guard then skips the launch; AdFree alone does not skip it.
            if(!NurseryRhymesEnabled)
            {
                ShowAd();
            }

            if (!LaunchingPage)
            {
                LaunchingPage = true;
                // The third argument is true when either NurseryRhymesEnabled or AdFree is set, so
                // buying either one is passed on to the music page.
                MusicPage musicPage = new MusicPage(SongFactory.Create(SongList.HickoryDickory), Player, NurseryRhymesEnabled || AdFree);
                // The pushed page is shown without a navigation bar.
                NavigationPage.SetHasNavigationBar(musicPage, false);
                await Navigation.PushAsync(musicPage);
                LaunchingPage = false;
            }
        }

        protected async void MaryTapped(object sender, EventArgs args)
        {
            if (!NurseryRhymesEnabled)
            {
                ShowAd();
            }

            if (!LaunchingPage)
            {
                LaunchingPage = true;
                // Same flow as HickoryTapped, with the song taken from
                // SongList.MaryHadALittleLamb.
                MusicPage musicPage = new MusicPage(SongFactory.Create(SongList.MaryHadALittleLamb), Player, NurseryRhymesEnabled || AdFree);
                NavigationPage.SetHasNavigationBar(musicPage, false);
                await Navigation.PushAsync(musicPage);
                LaunchingPage = false;
            }
        }

        protected async void WeaselTapped(object sender, EventArgs args)
        {
            if (!NurseryRhymesEnabled)
            {
                ShowAd();
            }

            if (!LaunchingPage)
            {
                LaunchingPage = true;
                // Same flow, with SongList.PopGoesTheWeasel.
                MusicPage musicPage = new MusicPage(SongFactory.Create(SongList.PopGoesTheWeasel), Player, NurseryRhymesEnabled || AdFree);
                NavigationPage.SetHasNavigationBar(musicPage, false);
                await Navigation.PushAsync(musicPage);
                LaunchingPage = false;
            }
        }

        protected async void LavenderTapped(object sender, EventArgs args)
        {
            if (!NurseryRhymesEnabled)
            {
                ShowAd();
            }

            if (!LaunchingPage)
            {
                LaunchingPage = true;
                // Same flow, with SongList.LavenderBlue.
                MusicPage musicPage = new MusicPage(SongFactory.Create(SongList.LavenderBlue), Player, NurseryRhymesEnabled || AdFree);
                NavigationPage.SetHasNavigationBar(musicPage, false);
                await Navigation.PushAsync(musicPage);
                LaunchingPage = false;
            }
        }

        protected async void BillyTapped(object sender, EventArgs args)
        {
            if (!NurseryRhymesEnabled)
            {
                ShowAd();
            }

            if (!LaunchingPage)
            {
                LaunchingPage = true;
                // Same flow, with SongList.BillyBoy.
                MusicPage musicPage = new MusicPage(SongFactory.Create(SongList.BillyBoy), Player, NurseryRhymesEnabled || AdFree);
                NavigationPage.SetHasNavigationBar(musicPage, false);
                await Navigation.PushAsync(musicPage);
                LaunchingPage = false;
            }
        }

        protected async void TwinkleTapped(object sender, EventArgs args)
        {
            if (!NurseryRhymesEnabled)
            {
                ShowAd();
            }

            if (!LaunchingPage)
            {
                LaunchingPage = true;
                // Same flow, with SongList.TwinkleTwinkle, reached through the tap recognizer
                // added in the constructor.
                MusicPage musicPage = new MusicPage(SongFactory.Create(SongList.TwinkleTwinkle), Player, NurseryRhymesEnabled || AdFree);
                NavigationPage.SetHasNavigationBar(musicPage, false);
                await Navigation.PushAsync(musicPage);
                LaunchingPage = false;
            }
        }

        protected async void FreeFormTapped(object sender, EventArgs args)
        {
            if (!NurseryRhymesEnabled)
            {
                ShowAd();
            }

            if (!LaunchingPage)
            {
                LaunchingPage = true;
                // Unlike the song handlers, this passes null in place of a song created by
                // SongFactory, so MusicPage gets only the shared Player and the purchase flag.
                MusicPage musicPage = new MusicPage(null, Player, NurseryRhymesEnabled || AdFree);
                NavigationPage.SetHasNavigationBar(musicPage, false);
                await Navigation.PushAsync(musicPage);
                LaunchingPage = false;
            }
        }
    }
}
