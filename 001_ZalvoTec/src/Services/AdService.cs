/*
 * Passes ad requests straight through to the interstitial and rewarded ad objects given to the
 * constructor, which do all loading and showing themselves.
 */
using System.Threading.Tasks;
using ZalvoTec.Services.Interfaces;

namespace ZalvoTec.Services
{
    /// <summary>
    /// Hands on to the interstitial and rewarded ads that the platform registers.
    /// </summary>
    public class AdService : IAdService
    {
        private readonly IInterstitialAd _interstitialAd;
        private readonly IRewardedAd _rewardedAd;

        public AdService(IInterstitialAd interstitialAd, IRewardedAd rewardedAd)
        {
            _interstitialAd = interstitialAd;
            _rewardedAd = rewardedAd;
        }

        public bool IsRewardAdReady => _rewardedAd.IsReady;

        public Task ShowInterstitialAdAsync() => _interstitialAd.ShowAsync();

        /// <summary>
        /// The bool is whatever the rewarded ad reports; readiness is not checked here first.
        /// </summary>
        public Task<bool> ShowRewardedAdAsync() => _rewardedAd.ShowAsync();
    }
}
