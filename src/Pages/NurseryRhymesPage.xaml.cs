/*
 * Shows a menu of picture buttons and, on a tap, pushes a MusicPage for the chosen song. The
 * constructor builds one Player from the note resource map and wires a tap recognizer to each
 * button. Every handler hands that same Player to the page it creates, so all launched pages share
 * it. Each handler keeps one order: check and set LaunchingPage, build the page, hide its
 * navigation bar, await the push, then clear the flag.
 */
using System;
using System.Collections.Generic;
using Android.Gms.Ads;
using MusicalBells.Songs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MusicalBells.Pages
{
    public partial class NurseryRhymesPage : ContentPage
    {
	/// <summary>
	/// Passed in by the caller and used here only to build Player.
	/// </summary>
	Dictionary<Scale, object> NoteResMap;
	/// <summary>
	/// Created once per menu page and reused by every MusicPage it launches.
	/// </summary>
	Player Player;
	/// <summary>
	/// True while a push is being awaited; taps arriving meanwhile are ignored, so a quick double
	/// tap cannot stack two music pages.
	/// </summary>
	bool LaunchingPage;

        public NurseryRhymesPage (Dictionary<Scale, object> noteResMap)
        {
            InitializeComponent ();
	    NoteResMap = noteResMap;
	    // Built before any recognizer is attached, so no tap handler can run before Player exists.
	    Player = new Player(NoteResMap);

	    // Each picture button gets its own recognizer.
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

	/// <summary>
	/// A tap while LaunchingPage is true returns at once. Otherwise the flag blocks other taps
	/// until PushAsync finishes, then is cleared so the menu responds again when the user comes
	/// back.
	/// </summary>
	protected async void HickoryTapped(object sender, EventArgs args)
	{
		if(LaunchingPage == false)
		{
			LaunchingPage = true;
			var mp = new MusicPage(SongFactory.Create(SongList.HickoryDickory), Player, false);
			// Set on the new page before the push, so it appears without a navigation bar.
			NavigationPage.SetHasNavigationBar(mp, false);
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
			// Passes no song (null) instead of one from SongFactory; the page still gets the
			// shared Player.
			var mp = new MusicPage(null, Player, false);
			NavigationPage.SetHasNavigationBar(mp, false);
			await Navigation.PushAsync(mp);
			LaunchingPage = false;
		}
	}
    }
}
