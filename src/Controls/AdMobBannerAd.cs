using Xamarin.Forms;

namespace MusicalBells.Controls
{
    /// <summary>
    /// A banner ad; its platform renderer loads the ad.
    /// </summary>
    public class AdMobBannerAd : View
    {
    }
}
