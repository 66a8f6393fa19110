using System;
using Android.Gms.Ads;
using Xamarin.Forms;

namespace MusicalBells.Controls
{
    /// <summary>
    /// A full-screen ad. Show shows it only once it has loaded; when the user closes it, the next
    /// one loads and Closed is raised.
    /// </summary>
    public class AdMobInterstitialAd
    {
        InterstitialAd Ad;

        public event EventHandler Closed;

        public AdMobInterstitialAd()
        {
            Ad = new InterstitialAd(Forms.Context);
            Ad.AdListener = new ClosedListener(this);
        }

        public void SetAdId(string adId)
        {
            Ad.AdUnitId = adId;
        }

        public void Load()
        {
            Ad.LoadAd(new AdRequest.Builder().TagForChildDirectedTreatment(true).Build());
        }

        public void Show()
        {
            if (Ad.IsLoaded)
            {
                Ad.Show();
            }
        }

        class ClosedListener : AdListener
        {
            AdMobInterstitialAd Owner;

            public ClosedListener(AdMobInterstitialAd owner)
            {
                Owner = owner;
            }

            public override void OnAdClosed()
            {
                Owner.Load();
                Owner.Closed?.Invoke(Owner, EventArgs.Empty);
            }
        }
    }
}
