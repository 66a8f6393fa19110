using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Android.Gms.Common;
using MusicalBells.Pages;
using MusicalBells.Songs;
using MusicalBells.Views;
using Xamarin.Forms;
using Xamarin.InAppBilling;
using Xunit;

namespace MusicalBells.Tests
{
    // Each job of the app, started from MainActivity on the phone stand-in and driven by taps.
    public class JobTests
    {
        /// <summary>
        /// Each launch-page view's x:Name paired with the SongId its music page logs on appearing;
        /// the menu-page test expects the same names on its own views, and the arrow tests follow
        /// this order.
        /// </summary>
        static readonly (string Button, string SongId)[] Buttons =
        {
            ("FreeFormButton", "JustPlay"), ("TwinkleButton", "TwinkleTwinkle"), ("HickoryButton", "HickoryDickory"),
            ("MaryButton", "MaryHadALittleLamb"), ("WeaselButton", "PopGoesTheWeasel"), ("LavenderButton", "LavenderBlue"),
            ("BillyButton", "BillyBoy"),
        };

        /// <summary>
        /// Plays a song by hand: taps the bell numbered by each note's value and asserts that the
        /// next sound line is that note, so any extra or missing sound between taps fails; applause
        /// must come after the last note.
        /// </summary>
        static void Follow(Session s, List<Note> notes)
        {
            foreach (var note in notes)
            {
                s.Tap("Bell" + (int)note.Value);
                Assert.Equal("sound: " + note.Value, s.WaitFor("sound: "));
            }
            s.WaitFor("sound: applause");
        }

        [Fact]
        public void StartShowsTheLaunchPageAndLoadsTheProducts()
        {
            using var s = new Session();
            // A fresh data folder holds no saved purchase, so the launch page must offer
            // RemoveAdsButton.
            Assert.Contains("RemoveAdsButton", s.Look());
            // The width must match (1920 - 0.5) / 3, about 639.833, to three decimal places.
            Assert.Equal((1920 - 0.5) / 3, App.ScreenWidth, 3);
            // Session has already waited for ProductListLoaded; the three ids must come in exactly
            // this order.
            Assert.Equal(new[] { "nurseryrhymes", "winterholiday", "adfree" }, App.InAppBilling.Products.Select(p => p.Id));
        }

        [Fact]
        public void LaunchPageOpensFreePlayAndEachSong()
        {
            using var s = new Session();
            foreach (var (button, songId) in Buttons)
            {
                s.Open(button, songId);
                // The on-screen back button returns to FreeLaunchPage before the next button is
                // tapped, so each song is opened from the launch page.
                s.Tap("BackBtn");
                s.WaitFor("screen: FreeLaunchPage");
            }
        }

        [Fact]
        public void FreePlayRaisesEveryBellAndATappedBellRingsWithAWave()
        {
            using var s = new Session();
            s.Open("FreeFormButton", "JustPlay");
            // Counts the bells raised: splitting on "(active)" gives one more part than there are
            // matches, so six means Bell0 to Bell5 are all active.
            Assert.Equal(6, s.LookUntil("Bell5(active)").Split("(active)").Length - 1);
            // Read from the test thread: the tapped bell must sound E5 and, within two seconds,
            // add exactly one child to MainLayout.
            var layout = ((ContentPage)s.Phone.ShownPage).FindByName<AbsoluteLayout>("MainLayout");
            int views = layout.Children.Count;
            s.Tap("Bell2");
            s.WaitFor("sound: E5");
            Assert.True(SpinWait.SpinUntil(() => layout.Children.Count == views + 1, 2000));
        }

        [Fact]
        public void FollowingASongSoundsOnlyTheNextBellAndEndsInApplause()
        {
            using var s = new Session();
            s.Open("TwinkleButton", "TwinkleTwinkle");
            // This song raises Bell0 first, so tapping Bell1 is a wrong bell; Follow reads the
            // next sound line as the first note, so any sound from this tap would fail it.
            s.LookUntil("Bell0(active)");
            s.Tap("Bell1");
            Follow(s, SongFactory.TwinkleTwinkle);
            var look = s.Look();
            // After the last note the page shows the applause view and no bell stays raised.
            Assert.Contains("Applause", look);
            Assert.DoesNotContain("(active)", look);
        }

        [Fact]
        public void PlayRingsTheSongAtItsTempoAndStopRaisesTheFirstBellAgain()
        {
            using var s = new Session();
            s.Open("TwinkleButton", "TwinkleTwinkle");
            s.LookUntil("Bell0(active)");
            s.Tap("PlayBtn");
            // Played is logged before any note is awaited, and the three notes are then read in
            // song order.
            s.WaitFor("analytics: Played SongId=TwinkleTwinkle");
            var times = new List<DateTime>();
            foreach (var note in SongFactory.TwinkleTwinkle.Take(3))
            {
                Assert.Equal("sound: " + note.Value, s.WaitFor("sound: "));
                // Each time is taken when WaitFor sees the line, and WaitFor polls every 20 ms,
                // which is part of why the range around 1200 ms is wide.
                times.Add(DateTime.Now);
            }
            // 100 beats a minute: two quarter notes take 1200 ms.
            Assert.InRange((times[2] - times[0]).TotalMilliseconds, 1000, 1900);
            Assert.Contains("StopBtn", s.Look());
            s.Tap("StopBtn");
            // Stop must bring back PlayBtn, remove StopBtn and leave exactly one raised bell,
            // Bell0: splitting on "(active)" and skipping the first part leaves one part per
            // match.
            var look = s.LookUntil("PlayBtn");
            Assert.Contains("Bell0(active)", look);
            Assert.Single(look.Split("(active)").Skip(1));
            Assert.DoesNotContain("StopBtn", look);
            // Mark skips every line printed so far; 700 ms with no sound line after it shows that
            // stopping ended the playback and did not only swap the buttons.
            int mark = s.Mark();
            Thread.Sleep(700);
            Assert.DoesNotContain(s.Since(mark), l => l.StartsWith("sound:"));
        }

        [Fact]
        public void ApplausePlaysAgainFromTheFirstNoteOrGoesToTheNextSong()
        {
            using var s = new Session();
            s.Open("MaryButton", "MaryHadALittleLamb");
            // This song starts on Bell2.
            s.LookUntil("Bell2(active)");
            Follow(s, SongFactory.MaryHadALittleLamb);
            // The applause controls carry no name; Phone.Find matches them by their image file
            // instead.
            s.Tap("ic_play_again.png");
            s.WaitFor("analytics: PlayAgainClicked SongId=MaryHadALittleLamb");
            // Playing again removes the applause and raises the song's first bell once more.
            Assert.DoesNotContain("Applause", s.LookUntil("Bell2(active)"));
            Follow(s, SongFactory.MaryHadALittleLamb);
            s.Tap("ic_next_song.png");
            // The next song after MaryHadALittleLamb is PopGoesTheWeasel, the same order as
            // Buttons.
            s.WaitFor("analytics: RightArrow SongId=PopGoesTheWeasel");
            Assert.DoesNotContain("Applause", s.LookUntil("Bell0(active)"));
        }

        [Fact]
        public void ArrowsWrapAroundTheSongsWithAnInterstitial()
        {
            using var s = new Session();
            s.Open("TwinkleButton", "TwinkleTwinkle");
            // Left from the first song wraps to the last, BillyBoy, and right from there wraps
            // back; each interstitial line must come before its analytics line.
            s.Tap("LeftArrowBtn");
            s.WaitFor("ad: interstitial shown");
            s.WaitFor("analytics: LeftArrow SongId=BillyBoy");
            s.Tap("RightArrowBtn");
            s.WaitFor("ad: interstitial shown");
            s.WaitFor("analytics: RightArrow SongId=TwinkleTwinkle");
        }

        [Fact]
        public void BackShowsAnInterstitialButTheOnScreenButtonNoneAndBackOnTheLaunchPageCloses()
        {
            using var s = new Session();
            s.Open("TwinkleButton", "TwinkleTwinkle");
            // The hardware back shows an interstitial and logs the engaged time before the launch
            // page is shown again.
            s.Phone.Enter("back");
            s.WaitFor("ad: interstitial shown");
            s.WaitFor("analytics: DisappearMusicPage SongId=TwinkleTwinkle EngagedTimeS=");
            s.WaitFor("screen: FreeLaunchPage");
            // From here, the on-screen BackBtn must print no interstitial line.
            int mark = s.Mark();
            s.Open("TwinkleButton", "TwinkleTwinkle");
            s.Tap("BackBtn");
            s.WaitFor("screen: FreeLaunchPage");
            Assert.DoesNotContain("ad: interstitial shown", s.Since(mark));
            // Back on the launch page ends the app; Dispose then calls End and WaitForExit again
            // on the ended phone.
            s.Phone.Enter("back");
            Assert.True(s.Phone.WaitForExit(5000));
        }

        [Fact]
        public void SavedAdFreePurchaseIsRestoredAndDropsEveryAd()
        {
            // The saved settings are written before the app starts, in the exact form that the
            // purchase tests expect the app to write.
            using var s = new Session("{\"RemoveAds\":\"True\"}");
            Assert.DoesNotContain("RemoveAdsButton", s.Look());
            s.Open("TwinkleButton", "TwinkleTwinkle");
            Assert.DoesNotContain("AdView", s.LookUntil("Bell0(active)"));
            s.Phone.Enter("back");
            s.WaitFor("screen: FreeLaunchPage");
            // Searches every line since start, not only those after the last wait.
            Assert.DoesNotContain(s.Phone.Lines, l => l.StartsWith("ad: interstitial"));
        }

        [Fact]
        public void RemoveAdsUnpaidTellsThePurchaseFailedAndSavesNothing()
        {
            // With the default store answer the purchase screen comes back cancelled.
            using var s = new Session();
            s.Tap("RemoveAdsButton");
            s.WaitFor("analytics: begin_checkout Product=RemoveAds");
            s.WaitFor("store: purchase of adfree asked");
            // The order is checkout, store request, failed Purchase event, alert; afterwards the
            // button stays and no settings file exists.
            Assert.Contains("Status=failed", s.WaitFor("analytics: Purchase"));
            s.WaitFor("alert: Purchase was unsuccessful, please try again.");
            Assert.Contains("RemoveAdsButton", s.Look());
            Assert.False(File.Exists(Path.Combine(s.DataDir, "settings.json")));
        }

        [Theory]
        [InlineData(StoreAnswer.Approved, "Status=success")]
        [InlineData(StoreAnswer.AlreadyOwned, "Status=alreadyOwned")]
        public void RemoveAdsBoughtOrOwnedSavesAdFreeAndDropsTheButton(StoreAnswer answer, string status)
        {
            using var s = new Session();
            // Set after the app has started and before the tap; the answer is static, so Dispose
            // resets it to UserCanceled.
            InAppBillingHandler.StoreAnswer = answer;
            s.Tap("RemoveAdsButton");
            // AlreadyOwned comes back as response code 7, an error to the handler, yet it must
            // still count as owning ad-free.
            Assert.EndsWith(status, s.WaitFor("analytics: Purchase"));
            Assert.DoesNotContain("RemoveAdsButton", s.Look());
            // The whole file must equal this text, the same one the restore test writes in
            // advance.
            Assert.Equal("{\"RemoveAds\":\"True\"}", File.ReadAllText(Path.Combine(s.DataDir, "settings.json")));
        }

        [Fact]
        public void RemoveAdsWithOutdatedPlayServicesAsksForTheUpdate()
        {
            // Set before the Session is made so that the app meets this status at start; Dispose
            // resets it to Success.
            GoogleApiAvailability.Instance.Status = 2;
            using var s = new Session();
            s.WaitFor("alert: Google Play services");
            s.Tap("RemoveAdsButton");
            s.WaitFor("alert: Please update Google Play Services and restart Musical Bells");
        }

        [Fact]
        public void RemoveAdsWithoutBillingReportsTheCrash()
        {
            using var s = new Session();
            var billing = App.InAppBilling;
            // With billing removed, the tap's NullReferenceException must be caught and reported
            // as a crash line and an alert, not end the phone, since Dispose asserts it did not
            // crash.
            App.InAppBilling = null;
            s.Tap("RemoveAdsButton");
            s.WaitFor("crash: NullReferenceException");
            s.WaitFor("alert: Error unlocking, please try again");
            App.InAppBilling = billing;
        }

        [Fact]
        public void MusicPageLogsItsVisitAndLoadsAChildDirectedBanner()
        {
            using var s = new Session();
            s.Tap("HickoryButton");
            s.WaitFor("screen: MusicPage");
            // The whole banner line, unit and family flags included, must match, and it must come
            // before the AppearingMusicPage line.
            Assert.Equal("ad: banner loaded, unit ADMOB_BANNER_AD_ID, child-directed=True is_designed_for_families=True", s.WaitFor("ad: banner"));
            s.WaitFor("analytics: AppearingMusicPage SongId=HickoryDickory");
            s.Tap("BackBtn");
            s.WaitFor("analytics: DisappearMusicPage SongId=HickoryDickory EngagedTimeS=");
        }

        [Theory]
        [InlineData(typeof(NurseryRhymesPage))]
        [InlineData(typeof(WinterHolidayPage))]
        public void MenuPagesOpenTheirSongs(Type menu)
        {
            using var s = new Session();
            // Menu pages are built with an empty dictionary keyed by Scale and pushed on the
            // phone's main thread through Post.
            var page = (Page)Activator.CreateInstance(menu, new Dictionary<Scale, object>());
            s.Phone.Post(() => Application.Current.MainPage.Navigation.PushAsync(page));
            s.WaitFor("screen: " + menu.Name);
            foreach (var (button, songId) in Buttons)
            {
                // Two taps in one turn, before the push ends, open one page.
                var view = page.FindByName<View>(button);
                var tap = (TapGestureRecognizer)view.GestureRecognizers[0];
                // A second pushed page would make BackBtn land on a MusicPage, so the wait for the
                // menu screen would not pass.
                s.Phone.Post(() => { tap.SendTapped(view); tap.SendTapped(view); });
                s.WaitFor("analytics: AppearingMusicPage SongId=" + songId);
                s.Tap("BackBtn");
                s.WaitFor("screen: " + menu.Name);
            }
        }

        [Fact]
        public void ControlsOfferedToOtherPagesShowTheirLockAndOneViewPerSong()
        {
            using var s = new Session();
            var locked = new UnlockableImage { Locked = true };
            object tapped = null;
            locked.Tapped += (sender, e) => tapped = sender;
            s.Phone.Post(() => Application.Current.MainPage.Navigation.PushAsync(new ContentPage { Content = locked }));
            s.WaitFor("screen: ContentPage");
            // The locked image is found by its lock icon file, and its Tapped must be raised with
            // the control itself as sender.
            s.Tap("ic_lock.png");
            Assert.True(SpinWait.SpinUntil(() => tapped == locked, 5000));

            var songs = SongFactory.CreateSongList();
            // One song per SongList value except Invalid, in enum order, and every note must name
            // one of the six bells, 0 to 5.
            Assert.Equal(Enum.GetValues<SongList>().Where(id => id != SongList.Invalid), songs.Select(song => song.SongId));
            Assert.All(songs.SelectMany(song => song.Notes), note => Assert.InRange((int)note.Value, 0, 5));
            var selector = new VerticalSongSelectorLayout { ItemTemplate = new DataTemplate(typeof(Label)) };
            selector.ItemsSource = songs.Take(2).ToList();
            // Setting ItemsSource again must replace the children, not add to them: two items give
            // two views, then the full list gives one view per song, each bound to its song in
            // order.
            Assert.Equal(2, selector.Children.Count);
            selector.ItemsSource = songs;
            Assert.Equal(songs, selector.Children.Select(view => view.BindingContext));
            // On a short screen the songs below it can be scrolled to; each view is 100 tall here.
            s.Phone.Post(() => Application.Current.MainPage.Navigation.PushAsync(new ContentPage { Content = selector }));
            s.WaitFor("screen: ContentPage");
            // The layout is posted to the main thread, so the content height is polled for up to
            // five seconds.
            s.Phone.Post(() => selector.Layout(new Rectangle(0, 0, 300, 200)));
            Assert.True(SpinWait.SpinUntil(() => selector.ContentSize.Height == 100 * songs.Count, 5000), selector.ContentSize.ToString());
        }
    }
}
