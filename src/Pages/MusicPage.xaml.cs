/*
 * Runs a page of six bells that either leads the user through a song one note at a time or, when
 * no song is given, lets any bell be tapped freely. The constructor wires bell touches, the
 * applause panel and song-end events, then sets the background. On appearing, after a one-second
 * pause, bells are raised to show which ones can be played. Play hands the song to the player, and
 * each NotePlayed event presses the matching bell and sends up a wave image that is reused through
 * a per-note cache. Arrow taps cycle a fixed song list, and most actions log an analytics event
 * tagged with the song id or "JustPlay".
 */
using System;
using System.Timers;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using MusicalBells.Songs;
using MusicalBells.Views;
using MusicalBells.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MusicalBells.Controls;

namespace MusicalBells.Pages
{
    public partial class MusicPage : ContentPage
    {
        /// <summary>
        /// Null selects free-form mode in the constructor; the arrow handlers replace it with a new
        /// song from SongFactory.
        /// </summary>
        Song Song;
        Player Player;
        /// <summary>
        /// Set only in the constructor, when no song is given; decides whether a tap plays any bell
        /// or must match the current note.
        /// </summary>
        bool FreeFormMode;
        MusicPageViewModel vm;
        /// <summary>
        /// Half-transparent colours (alpha 128 of 255), one per column in Col0 to Col5 order.
        /// </summary>
        List<Color> ColumnColors;
        BellImageControl BellViews;
        BellColumnControl BellColumns;
        AdMobInterstitialAd interstitialAd;
        bool AdFree;
        /// <summary>
        /// True while OnPlayClicked is awaiting Song.Play; OnSongEnded reads it to choose between
        /// showing applause and re-highlighting the current note.
        /// </summary>
        bool Playing;
        /// <summary>
        /// Read and written only under TransitioningLock, so only one playback can be started at a
        /// time.
        /// </summary>
        bool Transitioning;
        object TransitioningLock;
        /// <summary>
        /// Set in OnAppearing; OnDisappearing subtracts it to log how many seconds the page was
        /// shown.
        /// </summary>
        DateTime AppearingTime;

        bool BellPlayInProgress;
        /// <summary>
        /// Note most recently started by PlayNote; it is stopped before the next one plays, so
        /// tapped notes do not ring over each other.
        /// </summary>
        protected Note LastNote;

        /// <summary>
        /// Wave images whose animation has finished, kept per scale so later notes of the same
        /// value reuse them instead of creating new images.
        /// </summary>
        Dictionary<Scale, Queue<Image>> WaveImageCache;

        /// <summary>
        /// Order used by the arrow handlers; the index wraps around at both ends.
        /// </summary>
        protected List<SongList> Songs = new List<SongList>
        {
                SongList.TwinkleTwinkle,
                SongList.HickoryDickory,
                SongList.MaryHadALittleLamb,
                SongList.PopGoesTheWeasel,
                SongList.LavenderBlue,
                SongList.BillyBoy,
        };

        public MusicPage(Song song, Player player, bool adFree = false)
        {
            // Created before anything else so the lock exists before any handler can run.
            TransitioningLock = new object();

            WaveImageCache = new Dictionary<Scale, Queue<Image>>();

            InitializeComponent();

            // The view model drives visibility of the arrows, the play and stop buttons and the
            // applause panel.
            BindingContext = vm = new MusicPageViewModel();

            Song = song;
            Player = player;
            AdFree = adFree;

            CreateInterstitialAd();

            // With a song, the arrows and play button are shown; without one the page is free-form
            // and shows neither.
            if (Song != null)
            {
                // Songs created by the arrow handlers subscribe to SongEnded in the same way.
                Song.SongEnded += OnSongEnded;
                
                vm.ArrowsVisible = true;
                vm.PlayBtnVisible = true;
            }
            else
            {
                FreeFormMode = true;
                vm.ArrowsVisible = false;
                vm.PlayBtnVisible = false;
            }

            // Both lists are indexed by a Scale value cast to int, so positions 0 to 5 must follow
            // the scale order that notes use.
            BellColumns = new BellColumnControl
            {
                Views = new List<ContentView>
                {
                    Col0, Col1, Col2, Col3, Col4, Col5
                }
            };

            BellViews = new BellImageControl
            {
                Views = new List<BellImage>
                {
                    Bell0, Bell1, Bell2, Bell3, Bell4, Bell5
                }
            };

            foreach (var bell in BellViews.Views)
            {
                // Each bell's touch goes to OnBellTapped, which reads the bell's own Note to
                // decide what to play.
                bell.TouchDown += OnBellTapped;
            }

            ColumnColors = new List<Color>
            {
                Color.FromRgba(255, 0, 0, 128),
                Color.FromRgba(255, 165, 0, 128),
                Color.FromRgba(255, 255, 0, 128),
                Color.FromRgba(0, 255, 0, 128),
                Color.FromRgba(0, 0, 255, 128),
                Color.FromRgba(160, 32, 240, 128),
            };

            // The banner shows unless the page is ad-free; App.ForceAds overrides that.
            AdView.IsVisible = App.ForceAds || !AdFree;

            Applause.PlayAgainClicked += OnApplausePlayAgainClicked;
            // The applause panel's next-song button reuses the right-arrow handler, which also
            // hides the panel.
            Applause.NextSongClicked += RightArrowGesture_Tapped;

            LoadSong();
        }

        private void OnApplausePlayAgainClicked(object sender, EventArgs e)
        {
            var bundle = new Android.OS.Bundle();

            if (Song != null)
            {
                bundle.PutString("SongId", $"{Song.SongId}");
            }
            // just play
            else
            {
                bundle.PutString("SongId", "JustPlay");
            }

            App.FirebaseAnalytics.LogEvent("PlayAgainClicked", bundle);

            // OnSongEnded has already rewound the song to index 0, so this raises the first note's
            // bell so the user can start over.
            ActivateBell(Song.CurrentNote.Value);

            vm.ApplauseVisible = false;
            vm.ArrowsVisible = true;
            vm.PlayBtnVisible = true;
        }

        protected void CreateInterstitialAd()
        {
            // Ad-free pages skip creating the ad unless it is forced; every Show call is guarded
            // by the negation of this condition.
            if (AdFree && !App.ForceAds)
            {
                return;
            }

            interstitialAd = new AdMobInterstitialAd();
            interstitialAd.Closed += OnInterstialAdClosed;
            interstitialAd.SetAdId(App.AdMobInterstitialAdId);
            // Loaded up front so it is ready when the back button or a song change shows it.
            interstitialAd.Load(); 
        }
        
        protected void OnInterstialAdClosed(object sender, EventArgs args)
        {
        }

        protected void LoadSong()
        {
            if (Song == null)
            {
                // Free-form mode uses a fixed background whose asset name differs by platform; iOS
                // uses the name without an extension.
                Device.OnPlatform(
                    iOS: () => { BgImage.Source = "FreeFormBackground"; },
                    Android: () => { BgImage.Source = "free_form_background.png"; },
                    WinPhone: () => { BgImage.Source = "free_form_background.png"; }
                );
            }
            else
            {
                BgImage.Source = Song.BackgroundImage;
            }
        }

        async void OnPlayClicked(object sender, EventArgs e)
        {
            // Buttons switch to the stop state straight away; StopBtn stays disabled until
            // NotePlayed is subscribed.
            vm.PlayBtnVisible = false;
            StopBtn.IsEnabled = false;
            vm.StopBtnVisible = true;
            vm.ArrowsVisible = false;
            if (!Playing)
            {
                               
                // Checking and setting Transitioning under the lock means overlapping taps start
                // at most one playback.
                lock(TransitioningLock)
                {
                    if (Transitioning)
                    {
                        return;
                    }
                    Transitioning = true;
                }

                var bundle = new Android.OS.Bundle();

                if (Song != null)
                {
                    bundle.PutString("SongId", $"{Song.SongId}");
                }
                // just play
                else
                {
                    bundle.PutString("SongId", "JustPlay");
                }

                App.FirebaseAnalytics.LogEvent("Played", bundle);

                Playing = true;
                DisableBellTouch();
                // All bells are raised, and the 250 ms pause matches the default bell animation
                // length before the notes begin.
                ActivateAllBells();
                await Task.Delay(250);
                // Subscribed only for the length of playback, so note events animate bells only
                // while this page is playing the song.
                Song.NotePlayed += OnNotePlayed;
                StopBtn.IsEnabled = true;
                await Song.Play(Player);
                // After playback the song is rewound, all bells are lowered and only the first
                // note's bell is raised, so the user can play along from the start.
                Song.CurrentNoteIdx = 0;
                await DeactivateAllBells();
                await ActivateBell(Song.CurrentNote.Value);
                Song.NotePlayed -= OnNotePlayed;
                // Touch comes back only after playback, since the bells were disabled for the
                // whole song.
                EnableBellTouch();
                Playing = false;
                vm.PlayBtnVisible = true;
                vm.StopBtnVisible = false;
                vm.ArrowsVisible = true;
                lock (TransitioningLock)
                {
                    Transitioning = false;
                }
            }
        }

        void OnStopClicked(object source, EventArgs args)
        {
            // Only stops a playback started by OnPlayClicked; that method restores the buttons
            // after Song.Play returns.
            if (Playing)
            {
                Song.Stop();
            }
        }

        void EnableBellTouch()
        {
            foreach (var bell in BellViews.Views)
            {
                bell.EnableTouch();
            }
        }

        void DisableBellTouch()
        {
            foreach (var bell in BellViews.Views)
            {
                bell.DisableTouch();
            }
        }

        void OnNotePlayed(object sender, Note e)
        {
            // The event can arrive off the UI thread, so all bell and layout work is marshalled
            // onto it.
            ThreadHelper.RunOnUiThread(async () => {
                // Converts beats to milliseconds: at 120 bpm a beat lasts 500 ms, so a 2-beat note
                // gives 1000 ms and the bell is held down for 800 ms; notes of 200 ms or less are
                // released at once.
                double playtimeMs = (60000.0 / Song.Bpm) * e.Duration.ToBeats();
                int idx = (int)e.Value;
                BellImage bell = BellViews.Views[idx];
                bell.HandleDown(this, EventArgs.Empty);
                // The wave is not awaited, so its roughly six-second animation does not delay the
                // bell's release.
                ToggleBellWave(e, bell);
                await Task.Delay((int)(playtimeMs > 200 ? playtimeMs - 200 : 0));
                bell.HandleUp(this, EventArgs.Empty);
            });
        }

        protected async void OnSongEnded(object sender, EventArgs args)
        {
            // Rewinds so the next play or tap starts at the first note.
            Song.CurrentNoteIdx = 0;

            Device.OnPlatform(
                iOS: () => { PlayBtn.Source = "Play"; },
                Default: () => { PlayBtn.Source = "ic_play.png"; }
            );

            // if song is not playing, then the event was fired by itself
            // otherwise, the event was raised artificially for visuals
            if (!Playing)
            {
                // A natural end lowers all bells, plays applause and swaps the arrows and play
                // button for the applause panel.
                await DeactivateAllBells();
                Player.PlayApplause();
                vm.ApplauseVisible = true;
                vm.ArrowsVisible = false;
                vm.PlayBtnVisible = false;
            }
            else
            {
                // While playing, only the current note's bell is raised again.
                await ActivateBell(Song.CurrentNote.Value);
            }
        }

        protected async void OnBackButtonPressed(object sender, EventArgs args)
        {
            // Pops the page; the hardware back override below shows the interstitial before the
            // default handling.
            await Navigation.PopAsync();
        }

        protected override bool OnBackButtonPressed()
        {
            if (!AdFree || App.ForceAds)
            {
                interstitialAd.Show();
            }
            return base.OnBackButtonPressed();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            var bundle = new Android.OS.Bundle();

            if (Song != null)
            {
                bundle.PutString("SongId", $"{Song.SongId}");
            }
            // just play
            else
            {
                bundle.PutString("SongId", "JustPlay");
            }

            // Seconds since the most recent OnAppearing, sent with the page's song id.
            double engagedTimeS = (DateTime.Now - AppearingTime).TotalSeconds;
            bundle.PutDouble("EngagedTimeS", engagedTimeS);

            App.FirebaseAnalytics.LogEvent("DisappearMusicPage", bundle);

            // Stops the song so playback does not continue after the page is left; the null check
            // covers free-form mode.
            if (Song?.Playing ?? false)
            {
                Song.Stop();
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            AppearingTime = DateTime.Now;

            var bundle = new Android.OS.Bundle();

            if (Song != null)
            {
                bundle.PutString("SongId", $"{Song.SongId}");
            }
            // just play
            else
            {
                bundle.PutString("SongId", "JustPlay");
            }

            App.FirebaseAnalytics.LogEvent("AppearingMusicPage", bundle);

            // The sleep runs on a worker thread so the UI thread is not blocked, then bell updates
            // return to the main thread.
            Task.Run(() =>
            {
                // give the songpage a second to load the song
                // this will allow the first note to be highlighted
                // when returning from the NoteInfoPage
                Thread.Sleep(1000);
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // Free-form mode raises every bell; song mode lowers all and raises only the
                    // bell of the current note.
                    if (FreeFormMode)
                    {
                        ActivateAllBells();
                    }
                    else
                    {
                        await DeactivateAllBells();
                        ActivateBell(Song.CurrentNote.Value);
                    }
                });
            });
        }

        protected void ActivateAllBells()
        {
            ThreadHelper.RunOnUiThread(() => {
                // The six bells are indexes 0 to 5 cast to Scale; the animations are not awaited,
                // so they run at the same time and the caller is not told when they finish.
                for (int i = 0; i < 6; ++i)
                {
                    ActivateBell((Scale)i);
                }
            });
        }

        /// <summary>
        /// Gives the bell full opacity, marks it Active and slides it to one fifth of its height
        /// over delay ms. For a bell 100 units high that is an offset of 20, against 50 when
        /// lowered. Returns the bell, or null for Scale.Invalid or when the view throws
        /// InvalidOperationException.
        /// </summary>
        protected async Task<BellImage> ActivateBell(Scale n, double delay=250)
        {
            try
            {
                // Invalid has no bell index, so it leaves every bell unchanged.
                if (n != MusicalBells.Scale.Invalid)
                {
                    int idx = (int)n;
                    BellViews.Views[idx].Opacity = 1.0f;
                    BellImage bell = BellViews.Views[idx];
                    bell.Active = true;
                    await bell.TranslateTo(0, bell.Height / 5, (uint)delay);
                    return bell;
                }
            }
            catch (System.InvalidOperationException) { }
            return null;

        }

        /// <summary>
        /// Mirror of ActivateBell: half opacity, not Active, and offset by half the bell's height.
        /// </summary>
        protected async Task DeactivateBell(Scale n, double delay=250)
        {
            try
            {
                if (n != MusicalBells.Scale.Invalid)
                {
                    int idx = (int)n;
                    BellViews.Views[idx].Opacity = 0.5f;
                    BellImage bell = BellViews.Views[idx];
                    bell.Active = false;
                    await bell.TranslateTo(0, bell.Height / 2, (uint)delay);
                }
            }
            catch (System.InvalidOperationException) { }
        }

        protected Task DeactivateAllBells()
        {
            // Starts all six animations at once and returns one task that finishes when they all
            // have; after an exception it waits only for those already started.
            var tasks = new List<Task<bool>>();
            try
            {
                foreach (BellImage bell in BellViews.Views)
                {
                    bell.Opacity = .5f;
                    bell.Active = false;
                    tasks.Add(bell.TranslateTo(0, bell.Height / 2, 250));
                }
            }
            catch (System.InvalidOperationException) { }
            return Task.WhenAll(tasks.ToArray());
        }

        protected async void OnBellTapped(object sender, EventArgs args)
        {
            // Taps are ignored while the song plays, so they do not mix with playback.
            if (Song != null && Song.Playing)
            {
                return;
            }

            var image = sender as BellImage;
            if (image == null)
            {
                return;
            }
            Scale noteValue = image.Note;

            // In free-form mode any bell plays a quarter note.
            if (FreeFormMode)
            {
                var n = new Note
                {
                    Value = noteValue,
                    Duration = Duration.Quarter
                };

                await PlayNote(n, image);
            }
            else
            {
                // In song mode only the bell matching the current note counts; other taps are
                // ignored.
                if (Song.CurrentNote.Value == noteValue)
                {
                    // Checked before Advance moves the index, so it marks a tap on the song's
                    // final note.
                    var last = Song.CurrentNoteIdx + 1 == Song.Notes.Count;
                    var n = Song.CurrentNote;
                    Song.Advance();
                    // Not awaited, so the bells update right away instead of after the wave
                    // animation.
                    PlayNote(n, image);
                    // With note values X, X, Y, tapping the first X keeps X raised; tapping the
                    // second lowers X and raises Y.
                    if (noteValue != Song.CurrentNote.Value)
                    {
                        DeactivateBell(noteValue);
                    }
                    if (!last)
                    {
                        await ActivateBell(Song.CurrentNote.Value);
                    }
                }
            }
        }

        protected async Task PlayNote(Note n, BellImage bell)
        {
            // The previous note is stopped first, then the new one plays; the wave animation keeps
            // the task running for about six seconds.
            Player.Stop(LastNote);
                        
            Player.Play(n);
            LastNote = n;
            
            await ToggleBellWave(n, bell);
        }

        async Task ToggleBellWave(Note n, BellImage bell)
        {
            // The column for the note's scale gives the wave's position and width.
            var column = BellColumns.Views[(int)n.Value];

            var scale = 5.0f;

            Image wave;
            // An idle cached image for this note is reused; otherwise a new one is made from the
            // bell's wave image.
            if (WaveImageCache.ContainsKey(n.Value) && WaveImageCache[n.Value].Count > 0)
            {
                wave = WaveImageCache[n.Value].Dequeue();
            }
            else
            {
                wave = new Image
                {
                    Source = bell.WaveImage,
                };
            }

            // Every property is reset here because reused images come back rotated, scaled and
            // moved.
            wave.Rotation = 90;
            wave.HeightRequest = column.Width / 2.0f;
            wave.WidthRequest = column.Width;
            wave.Scale = 1.0f;
            // Placed at the bottom of the column, column.Width wide and half as tall.
            AbsoluteLayout.SetLayoutBounds(wave, new Rectangle(column.X, column.Height, column.Width, column.Width / 2.0f));
            AbsoluteLayout.SetLayoutFlags(wave, AbsoluteLayoutFlags.None);
            MainLayout.Children.Add(wave);
            // Starts 20% of the column height further down.
            wave.TranslationY = column.Height * 0.2;

            // Grows to five times its size while rising; the scale is not awaited, so both
            // animations run together.
            wave.ScaleTo(scale, 3000, Easing.CubicOut);
            // With a column 600 high and 80 wide, the wave rises to a translation of -740, which
            // is 100 plus half the width above the column's top.
            await wave.TranslateTo(
                x: 0, 
                y: -column.Height - 100 - column.Width/2, 
                length: 3000, 
                easing: Easing.CubicOut);

            // Held for another 3 s before removal, so each wave lives about six seconds.
            await Task.Delay(3000);

            MainLayout.Children.Remove(wave);

            // The image returns to its note's queue for the next note of the same value.
            if(!WaveImageCache.ContainsKey(n.Value))
            {
                WaveImageCache[n.Value] = new Queue<Image>();
            }
            WaveImageCache[n.Value].Enqueue(wave);
        }

        async void RightArrowGesture_Tapped(object sender, EventArgs args)
        {
            // Also used as the applause panel's next-song handler, so it hides the panel and
            // restores the controls.
            vm.ApplauseVisible = false;
            vm.ArrowsVisible = true;
            vm.PlayBtnVisible = true;
            // Both arrows are disabled so quick taps cannot switch songs twice; finally re-enables
            // them on every path.
            LeftArrowBtn.IsEnabled = false;
            RightArrowBtn.IsEnabled = false;
            try
            {
                // Exceptions serve as early exits here; the catch below ends the method quietly.
                if (Playing)
                {
                    throw new Exception("Song still playing");
                }

                // Songs are matched by SongId; stepping past the end wraps to the start, so
                // BillyBoy at index 5 is followed by TwinkleTwinkle at 0.
                var idx = Songs.FindIndex(x => x == Song.SongId);
                if (idx < 0)
                {
                    throw new Exception($"Song {Song.SongId} not found in song list!");
                }

                idx++;

                if (idx >= Songs.Count)
                {
                    idx = 0;
                }

                // An interstitial is shown on each song change unless the page is ad-free and ads
                // are not forced.
                if (!AdFree || App.ForceAds)
                {
                    interstitialAd.Show();
                }

                // Bells are lowered before the song is replaced, then only the new song's first
                // note is raised.
                await DeactivateAllBells();

                Song = SongFactory.Create(Songs[idx]);

                Song.SongEnded += OnSongEnded;

                LoadSong();

                var bundle = new Android.OS.Bundle();

                if (Song != null)
                {
                    bundle.PutString("SongId", $"{Song.SongId}");
                }
                // just play
                else
                {
                    bundle.PutString("SongId", "JustPlay");
                }

                App.FirebaseAnalytics.LogEvent("RightArrow", bundle);

                ActivateBell(Song.CurrentNote.Value);
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                RightArrowBtn.IsEnabled = true;
                LeftArrowBtn.IsEnabled = true;
            }
        }

        /// <summary>
        /// Same steps as the right arrow, stepping backward, but it does not touch the applause
        /// panel or the play button.
        /// </summary>
        async void LeftArrowGesture_Tapped(object sender, EventArgs args)
        {
            LeftArrowBtn.IsEnabled = false;
            RightArrowBtn.IsEnabled = false;
            try
            {
                if (Playing)
                {
                    throw new Exception("Song still playing");
                }

                var idx = Songs.FindIndex(x => x == Song.SongId);
                if (idx < 0)
                {
                    throw new Exception($"Song {Song.SongId} not found in song list!");
                }

                idx--;

                // Stepping back from index 0 wraps to the last song, BillyBoy at index 5.
                if (idx < 0)
                {
                    idx = Songs.Count - 1;
                }

                if (!AdFree || App.ForceAds)
                {
                    interstitialAd.Show();
                }

                await DeactivateAllBells();

                Song = SongFactory.Create(Songs[idx]);

                Song.SongEnded += OnSongEnded;

                LoadSong();

                var bundle = new Android.OS.Bundle();

                if (Song != null)
                {
                    bundle.PutString("SongId", $"{Song.SongId}");
                }
                // just play
                else
                {
                    bundle.PutString("SongId", "JustPlay");
                }

                App.FirebaseAnalytics.LogEvent("LeftArrow", bundle);

                ActivateBell(Song.CurrentNote.Value);
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                LeftArrowBtn.IsEnabled = true;
                RightArrowBtn.IsEnabled = true;
            }
        }

    }
}
