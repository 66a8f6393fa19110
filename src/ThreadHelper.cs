using System;
using Xamarin.Forms;

namespace MusicalBells
{
    public static class ThreadHelper
    {
        /// <summary>
        /// Runs the action at once when called on the main thread, else posts it there.
        /// </summary>
        public static void RunOnUiThread(Action action)
        {
            if (Device.IsInvokeRequired)
            {
                Device.BeginInvokeOnMainThread(action);
            }
            else
            {
                action();
            }
        }
    }
}
