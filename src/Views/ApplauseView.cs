/*
 * Builds an overlay with an applause picture above two tappable images and turns taps on those
 * images into the NextSongClicked and PlayAgainClicked events. The code hosting the view
 * subscribes to those events and decides what each one does.
 */
using System;

using Xamarin.Forms;
using MusicalBells.Songs;

namespace MusicalBells.Views
{
	class ApplauseView : ContentView
	{
	public event EventHandler NextSongClicked;
	public event EventHandler PlayAgainClicked;
	Grid grid;

		public ApplauseView ()
		{
			// Two equal columns; the star rows above and below share the leftover height, so the
			// two auto-sized rows sit in the vertical middle.
			grid = new Grid
			{
			    ColumnDefinitions =
			    {
				new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
				new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
			    },
			    RowDefinitions =
			    {
				new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
				new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
				new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
				new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
			    }
			};

			var Applause = new Image() {Source = ImageSource.FromFile("ic_standing_ovation.png")};
			var PlayAgain = new Image() {Source = ImageSource.FromFile("ic_play_again.png")};
			var NextSong = new Image() {Source = ImageSource.FromFile("ic_next_song.png")};

			var tapPlayAgain = new TapGestureRecognizer();
			tapPlayAgain.Tapped += OnPlayAgainTapped;
			PlayAgain.GestureRecognizers.Add(tapPlayAgain);

			var tapNextSong = new TapGestureRecognizer();
			tapNextSong.Tapped += OnNextSongTapped;
			NextSong.GestureRecognizers.Add(tapNextSong);

			// Arguments are left, right, top, bottom: the applause image spans both columns in row
			// 1, and the two buttons share row 2.
			grid.Children.Add(Applause, 0, 2, 1, 2);
			grid.Children.Add(PlayAgain, 0, 1, 2, 3);
			grid.Children.Add(NextSong, 1, 2, 2, 3);
    		Content = grid;
		}

		void OnNextSongTapped (object sender, EventArgs e)
		{
			// Raised only when something has subscribed; the recognizer's sender and args are
			// passed on unchanged.
			if (NextSongClicked != null)
				NextSongClicked(sender, e);
		}

		void OnPlayAgainTapped (object sender, EventArgs e)
		{
			if (PlayAgainClicked != null)
				PlayAgainClicked(sender, e);
		}

	}
}
