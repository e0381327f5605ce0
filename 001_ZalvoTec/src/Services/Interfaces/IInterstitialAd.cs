/*
 * A single interstitial ad that can be shown asynchronously.
 */
using System.Threading.Tasks;

namespace ZalvoTec.Services.Interfaces
{
    public interface IInterstitialAd
    {
        Task ShowAsync();
    }
}
