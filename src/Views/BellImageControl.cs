/*
 * A content view that carries a settable, initially null list of bell images.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace MusicalBells.Views
{
    public class BellImageControl : ContentView
    {
        public System.Collections.Generic.IList<BellImage> Views { get; set; }
    }
}
