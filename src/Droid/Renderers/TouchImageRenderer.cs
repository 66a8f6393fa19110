/*
 * Passes Android touches on a TouchImage's native view on to the image's TouchDown and TouchUp
 * events; the ExportRenderer attribute below makes this the renderer for TouchImage.
 */
using MusicalBells.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using Android.Views;

[assembly: ExportRenderer(typeof(TouchImage), typeof(MusicalBells.Droid.Renderers.TouchImageRenderer))]
namespace MusicalBells.Droid.Renderers
{
    public class TouchImageRenderer : ImageRenderer
    {
        /// <summary>
        /// A finger down raises TouchDown; up, or a cancelled touch, raises TouchUp.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            var image = Element as TouchImage;
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    image.SendTouchDown();
                    break;
                case MotionEventActions.Up:
                case MotionEventActions.Cancel:
                    image.SendTouchUp();
                    break;
            }
            // Returning true claims the gesture, so the Up or Cancel that follows a Down keeps
            // coming to this view; moves and other actions are taken with no event raised.
            return true;
        }
    }
}
