using Android.Gms.Ads;
using Java.Interop;
using System.Threading.Tasks;
using Xamarin.Essentials;
using ZalvoTec.Services.Interfaces;
using GmsInterstitialAd = Android.Gms.Ads.Interstitial.InterstitialAd;

namespace ZalvoTec.Droid.Ads
{
    /// <summary>
    /// Holds one loaded interstitial; showing it starts loading the next one.
    /// </summary>
    public class InterstitialAd : FullScreenContentCallback, IInterstitialAd
    {
        private GmsInterstitialAd _ad;
        private bool _loading;
        private TaskCompletionSource<bool> _showing;

        public InterstitialAd()
        {
            Load();
        }

        /// <summary>
        /// Completes when the ad is dismissed, or at once when none is loaded (a load is then
        /// started).
        /// </summary>
        public Task ShowAsync()
        {
            var activity = Platform.CurrentActivity;
            if (_ad == null || activity == null)
            {
                Load();
                return Task.CompletedTask;
            }

            _showing = new TaskCompletionSource<bool>();
            _ad.FullScreenContentCallback = this;
            _ad.Show(activity);
            _ad = null;
            return _showing.Task;
        }

        public override void OnAdDismissedFullScreenContent() => Finish();

        public override void OnAdFailedToShowFullScreenContent(AdError error) => Finish();

        private void Finish()
        {
            _showing?.TrySetResult(true);
            Load();
        }

        private void Load()
        {
            if (_loading || _ad != null)
            {
                return;
            }

            _loading = true;
            // The SDK wants loads started on the main thread.
            MainThread.BeginInvokeOnMainThread(() => GmsInterstitialAd.Load(Platform.AppContext,
                Constants.AdInterstitialUnitIdAndroid, new AdRequest.Builder().Build(), new LoadCallback(this)));
        }

        private class LoadCallback : Android.Gms.Ads.Interstitial.InterstitialAdLoadCallback
        {
            private readonly InterstitialAd _owner;

            public LoadCallback(InterstitialAd owner) => _owner = owner;

            /// <summary>
            /// The binding's OnAdLoaded(Java.Lang.Object) clashes with the generic Java method, so
            /// the typed Java method is exported by hand.
            /// </summary>
            [Export("onAdLoaded")]
            public void OnInterstitialLoaded(GmsInterstitialAd ad)
            {
                _owner._ad = ad;
                _owner._loading = false;
            }

            public override void OnAdFailedToLoad(LoadAdError error)
            {
                base.OnAdFailedToLoad(error);

                _owner._loading = false;
            }
        }
    }
}
