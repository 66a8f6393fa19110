/*
 * Shows a second song menu that opens a MusicPage for each tapped picture button, built the same
 * way as the rhymes page. Each handler creates its song through SongFactory, shares the page's
 * single Player, hides the new page's navigation bar and awaits the push. LaunchingPage is set
 * before the push and cleared after it, so taps made while a push is pending do nothing. The
 * handlers here request the same SongList entries as the rhymes menu, and the free-form handler
 * passes a null song.
 */
using System;
using System.Collections.Generic;
using Android.Gms.Ads;
using MusicalBells.Songs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MusicalBells.Pages
{
    public partial class WinterHolidayPage : ContentPage
    {
	/// <summary>
	/// Used once, to construct Player.
	/// </summary>
	Dictionary<Scale, object> NoteResMap;
	/// <summary>
	/// One instance per menu page, handed to each MusicPage it opens.
	/// </summary>
	Player Player;
	/// <summary>
	/// Launch guard shared by all seven handlers; false whenever no push is being awaited.
	/// </summary>
	bool LaunchingPage;

        /// <summary>
        /// Same layout, wiring and launch guard as the rhymes menu.
        /// </summary>
        public WinterHolidayPage (Dictionary<Scale, object> noteResMap)
        {
            InitializeComponent ();
	    NoteResMap = noteResMap;
	    Player = new Player(NoteResMap);


	    // Each recognizer is attached to one image and raises one handler, so a button and its
	    // handler can be changed without touching the others.
	    var tapTwinkle = new TapGestureRecognizer();
	    tapTwinkle.Tapped += TwinkleTapped;
	    TwinkleButton.GestureRecognizers.Add(tapTwinkle);

	    var tapFreeForm = new TapGestureRecognizer();
	    tapFreeForm.Tapped += FreeFormTapped;
	    FreeFormButton.GestureRecognizers.Add(tapFreeForm);

	    var tapHickory = new TapGestureRecognizer();
	    tapHickory.Tapped += HickoryTapped;
	    HickoryButton.GestureRecognizers.Add(tapHickory);

	    var tapMary = new TapGestureRecognizer();
	    tapMary.Tapped += MaryTapped;
	    MaryButton.GestureRecognizers.Add(tapMary);

	    var tapWeasel = new TapGestureRecognizer();
	    tapWeasel.Tapped += WeaselTapped;
	    WeaselButton.GestureRecognizers.Add(tapWeasel);

	    var tapLavender = new TapGestureRecognizer();
	    tapLavender.Tapped += LavenderTapped;
	    LavenderButton.GestureRecognizers.Add(tapLavender);

	    var tapBilly = new TapGestureRecognizer();
	    tapBilly.Tapped += BillyTapped;
	    BillyButton.GestureRecognizers.Add(tapBilly);
        }

	protected async void HickoryTapped(object sender, EventArgs args)
	{
		if(LaunchingPage == false)
		{
			LaunchingPage = true;
			var mp = new MusicPage(SongFactory.Create(SongList.HickoryDickory), Player, false);
			NavigationPage.SetHasNavigationBar(mp, false);
			// Awaiting keeps LaunchingPage true until the navigation stack has taken the page; the
			// next line then opens the menu to taps again.
			await Navigation.PushAsync(mp);
			LaunchingPage = false;
		}
	}

	protected async void MaryTapped(object sender, EventArgs args)
	{
		if(LaunchingPage == false)
		{
			LaunchingPage = true;
			var mp = new MusicPage(SongFactory.Create(SongList.MaryHadALittleLamb), Player, false);
			NavigationPage.SetHasNavigationBar(mp, false);
			await Navigation.PushAsync(mp);
			LaunchingPage = false;
		}
	}

	protected async void WeaselTapped(object sender, EventArgs args)
	{
		if(LaunchingPage == false)
		{
			LaunchingPage = true;
			var mp = new MusicPage(SongFactory.Create(SongList.PopGoesTheWeasel), Player, false);
			NavigationPage.SetHasNavigationBar(mp, false);
			await Navigation.PushAsync(mp);
			LaunchingPage = false;
		}
	}

	protected async void LavenderTapped(object sender, EventArgs args)
	{
		if(LaunchingPage == false)
		{
			LaunchingPage = true;
			var mp = new MusicPage(SongFactory.Create(SongList.LavenderBlue), Player, false);
			NavigationPage.SetHasNavigationBar(mp, false);
			await Navigation.PushAsync(mp);
			LaunchingPage = false;
		}
	}

	protected async void BillyTapped(object sender, EventArgs args)
	{
		if(LaunchingPage == false)
		{
			LaunchingPage = true;
			var mp = new MusicPage(SongFactory.Create(SongList.BillyBoy), Player, false);
			NavigationPage.SetHasNavigationBar(mp, false);
			await Navigation.PushAsync(mp);
			LaunchingPage = false;
		}
	}

	protected async void TwinkleTapped(object sender, EventArgs args)
	{
		if(LaunchingPage == false)
		{
			LaunchingPage = true;
			var mp = new MusicPage(SongFactory.Create(SongList.TwinkleTwinkle), Player, false);
			NavigationPage.SetHasNavigationBar(mp, false);
			await Navigation.PushAsync(mp);
			LaunchingPage = false;
		}
	}

	protected async void FreeFormTapped(object sender, EventArgs args)
	{
		if(LaunchingPage == false)
		{
			LaunchingPage = true;
			// No song is created here; null goes to MusicPage along with the shared Player.
			var mp = new MusicPage(null, Player, false);
			NavigationPage.SetHasNavigationBar(mp, false);
			await Navigation.PushAsync(mp);
			LaunchingPage = false;
		}
	}
    }
}
