// Stand-in for Plugin.StoreReview (the app store): the request to open the listing is written out.
using System;

namespace Plugin.StoreReview
{
    public interface IStoreReview
    {
        void OpenStoreListing(string appId);
    }

    public static class CrossStoreReview
    {
        public static IStoreReview Current { get; } = new ConsoleStoreReview();
    }

    public class ConsoleStoreReview : IStoreReview
    {
        public void OpenStoreListing(string appId) => Console.WriteLine($"store: open listing {appId}");
    }
}
