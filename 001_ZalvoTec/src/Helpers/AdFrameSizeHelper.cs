/*
 * Chooses a banner ad height from the main display's height in density-independent units: 32, 50
 * or 90.
 */
using Xamarin.Essentials;

namespace ZalvoTec.Helpers
{
    public class AdFrameSizeHelper
    {
        public static int GetSmartBannerHeight()
        {
            var displayInfo = DeviceDisplay.MainDisplayInfo;
            // Pixels divided by density give the height in density-independent units; for example,
            // 1920 px at density 3 gives 640, so the method returns 50.
            var screenHeight = displayInfo.Height / displayInfo.Density;
            if (screenHeight <= 400)
                return 32;
            if (screenHeight <= 720)
                return 50;
            return 90;
        }
    }
}
