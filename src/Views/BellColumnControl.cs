/*
 * A content view that carries a settable, initially null list of content views.
 */
using Xamarin.Forms;

namespace MusicalBells.Views
{
    public class BellColumnControl : ContentView
    {
        public System.Collections.Generic.IList<ContentView> Views { get; set; }

        public BellColumnControl()
        {
        }
    }
}
