using Android.App;
using Android.Content.PM;
using Android.Gms.Ads;
using Android.OS;
using Android.Runtime;
using Prism;
using Prism.Ioc;
using ZalvoTec.Droid.Services;
using ZalvoTec.Services.Interfaces;

namespace ZalvoTec.Droid
{
    [Activity(Label = "ZalvoTec", Theme = "@style/MainTheme", MainLauncher = true, Exported = true,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            Rg.Plugins.Popup.Popup.Init(this);
            MobileAds.Initialize(this);
            // Init also registers this assembly's renderers and the SVG image source handler, from
            // their ExportRenderer and ExportImageSourceHandler attributes.
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
            LoadApplication(new App(new AndroidInitializer()));
        }

        public override void OnBackPressed()
        {
            // An open popup takes the back press first; otherwise the page gets it.
            Rg.Plugins.Popup.Popup.SendBackPressed(base.OnBackPressed);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }

    /// <summary>
    /// Registers the services that only the Android head can provide.
    /// </summary>
    public class AndroidInitializer : IPlatformInitializer
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton(typeof(IEventTrackingService), typeof(EventTrackingService));
            containerRegistry.RegisterSingleton(typeof(IInterstitialAd), typeof(Ads.InterstitialAd));
            containerRegistry.RegisterSingleton(typeof(IRewardedAd), typeof(Ads.RewardedAd));
        }
    }
}
