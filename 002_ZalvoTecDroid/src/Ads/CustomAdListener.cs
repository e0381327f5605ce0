using Android.Gms.Ads;
using Android.Util;

namespace ZalvoTec.Droid.Ads
{
    /// <summary>
    /// The banner's listener: a banner that fails to load stays empty, so the reason is only
    /// logged.
    /// </summary>
    public class CustomAdListener : AdListener
    {
        public override void OnAdFailedToLoad(LoadAdError error)
        {
            base.OnAdFailedToLoad(error);

            Log.Warn(nameof(CustomAdListener), error.Message);
        }
    }
}
