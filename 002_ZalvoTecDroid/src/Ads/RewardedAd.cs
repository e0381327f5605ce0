using Android.Gms.Ads;
using Android.Gms.Ads.Rewarded;
using Java.Interop;
using System.Threading.Tasks;
using Xamarin.Essentials;
using ZalvoTec.Services.Interfaces;
using GmsRewardedAd = Android.Gms.Ads.Rewarded.RewardedAd;

namespace ZalvoTec.Droid.Ads
{
    /// <summary>
    /// Holds one loaded rewarded ad; showing it starts loading the next one.
    /// </summary>
    public class RewardedAd : FullScreenContentCallback, IRewardedAd, IOnUserEarnedRewardListener
    {
        private GmsRewardedAd _ad;
        private bool _loading;
        private bool _earned;
        private TaskCompletionSource<bool> _showing;

        public bool IsReady => _ad != null;

        public RewardedAd()
        {
            Load();
        }

        /// <summary>
        /// Completes when the ad is dismissed, with whether the reward was earned; false at once
        /// when none is loaded (a load is then started).
        /// </summary>
        public Task<bool> ShowAsync()
        {
            var activity = Platform.CurrentActivity;
            if (_ad == null || activity == null)
            {
                Load();
                return Task.FromResult(false);
            }

            _earned = false;
            _showing = new TaskCompletionSource<bool>();
            _ad.FullScreenContentCallback = this;
            _ad.Show(activity, this);
            _ad = null;
            return _showing.Task;
        }

        public void OnUserEarnedReward(IRewardItem reward) => _earned = true;

        public override void OnAdDismissedFullScreenContent() => Finish();

        public override void OnAdFailedToShowFullScreenContent(AdError error) => Finish();

        private void Finish()
        {
            _showing?.TrySetResult(_earned);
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
            MainThread.BeginInvokeOnMainThread(() => GmsRewardedAd.Load(Platform.AppContext,
                Constants.AdRewardUnitIdAndroid, new AdRequest.Builder().Build(), new LoadCallback(this)));
        }

        private class LoadCallback : RewardedAdLoadCallback
        {
            private readonly RewardedAd _owner;

            public LoadCallback(RewardedAd owner) => _owner = owner;

            /// <summary>
            /// The binding's OnAdLoaded(Java.Lang.Object) clashes with the generic Java method, so
            /// the typed Java method is exported by hand.
            /// </summary>
            [Export("onAdLoaded")]
            public void OnRewardedLoaded(GmsRewardedAd ad)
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
