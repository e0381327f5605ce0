/*
 * A rewarded ad with a readiness flag and a boolean show result.
 */
using System.Threading.Tasks;

namespace ZalvoTec.Services.Interfaces
{
    public interface IRewardedAd
    {
        Task<bool> ShowAsync();
        bool IsReady { get; }
    }
}
