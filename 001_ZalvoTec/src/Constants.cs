/*
 * Holds app-wide numeric settings and per-platform ad and store identifiers.
 */
namespace ZalvoTec
{
    public static class Constants
    {
        /// <summary>
        /// These delays are stored as byte, so their values must stay within 0 to 255.
        /// </summary>
        public const byte InterstitialDelay = 2;
        public const byte RequestReviewDelay = 4;
        /// <summary>
        /// Const strings are copied into each referencing assembly at compile time, so changing one
        /// means rebuilding those assemblies.
        /// </summary>
        public const string AdMobIdAndroid = "YOUR_ADMOB_APP_ID_ANDROID";
        public const string AndroidAppId = "com.example.zalvotec";
        public const string IosAppId = "YOUR_IOS_APP_ID";
        public const string AdBannerUnitIdAndroid = "YOUR_AD_BANNER_UNIT_ID_ANDROID"; 
        public const string AdRewardUnitIdAndroid = "YOUR_AD_REWARD_UNIT_ID_ANDROID";
        public const string AdInterstitialUnitIdAndroid = "YOUR_AD_INTERSTITIAL_UNIT_ID_ANDROID";
        public const string AdBannerUnitIdiOS = "YOUR_AD_BANNER_UNIT_ID_IOS"; 
        public const string AdRewardUnitIdiOS = "YOUR_AD_REWARD_UNIT_ID_IOS";
        public const string AdInterstitialUnitIdiOS = "YOUR_AD_INTERSTITIAL_UNIT_ID_IOS";
        public static string[] TestDeviceIds = { "" };
    }
}
