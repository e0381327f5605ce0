/*
 * Shows interstitial or rewarded ads and reports whether a rewarded ad is ready.
 */
using System.Threading.Tasks;

namespace ZalvoTec.Services.Interfaces
{
    public interface IAdService
    {
        Task ShowInterstitialAdAsync();
        Task<bool> ShowRewardedAdAsync();
        bool IsRewardAdReady { get; }
        
    }
}
