/*
 * A bell strip: a 20-unit-tall BoxView placed at the bottom center that carries its Note.
 */
using Xamarin.Forms;
using MusicalBells.Songs;

namespace MusicalBells.Views
{
	public class BellGestureView : BoxView
	{
		public Note Note { get; private set; }

		public BellGestureView (Note note)
		{
			VerticalOptions = LayoutOptions.EndAndExpand;
			HorizontalOptions = LayoutOptions.CenterAndExpand;
			HeightRequest = 20;
			Note = note;
		}
	}
}
