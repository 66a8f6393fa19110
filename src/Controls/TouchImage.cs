using System;
using Xamarin.Forms;

namespace MusicalBells.Controls
{
    /// <summary>
    /// An Image that tells when a finger goes down on it and comes up again. The platform's
    /// renderer raises both events.
    /// </summary>
    public class TouchImage : Image
    {
        public event EventHandler TouchDown;
        public event EventHandler TouchUp;

        public void SendTouchDown()
        {
            TouchDown?.Invoke(this, EventArgs.Empty);
        }

        public void SendTouchUp()
        {
            TouchUp?.Invoke(this, EventArgs.Empty);
        }
    }
}
