/*
 * Maps the shared AdView element onto a native Google Mobile Ads banner on Android. When a new
 * element arrives and no native control exists yet, the renderer builds a banner, sets its size,
 * unit id, layout and listener, and requests an ad straight away, so loading starts as soon as the
 * control is created. A later change to the element's ad unit id property reassigns the unit id on
 * the native control.
 */
using Android.Gms.Ads;
using Android.Views;
using Android.Widget;
using ZalvoTec.Droid.Ads;
using ZalvoTec.UI;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AdView = ZalvoTec.UI.AdView;

[assembly: ExportRenderer(typeof(AdView), typeof(ZalvoTec.Droid.Renderers.AdViewRenderer))]

namespace ZalvoTec.Droid.Renderers
{
    public class AdViewRenderer : ViewRenderer<AdView, Android.Gms.Ads.AdView>
    {
        private const string AdMobUnitId = "ca-app-pub-0000000000000000/0000000000";

        public AdViewRenderer(Android.Content.Context context) : base(context){}

        protected override void OnElementChanged(ElementChangedEventArgs<AdView> e)
        {
            base.OnElementChanged(e);

            // The Control null check stops the banner from being rebuilt, and its ad reloaded,
            // when the renderer is reused for a later element.
            if ((e.NewElement != null) && (Control == null))
            {
                SetNativeControl(CreateAdView());
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == AdView.AdUnitIdProperty.PropertyName)
            {
                Control.AdUnitId = AdMobUnitId;
            }
        }

        private Android.Gms.Ads.AdView CreateAdView()
        {
            var adView = new Android.Gms.Ads.AdView(Context);
            adView.AdSize = AdSize.SmartBanner;
            adView.AdUnitId = AdMobUnitId;
            // Match-parent in both directions makes the banner fill whatever space the shared
            // layout gives the element.
            adView.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            adView.AdListener = new CustomAdListener();

            // A request with no options set, issued once here at creation.
            var adRequest = new AdRequest.Builder().Build();
            adView.LoadAd(adRequest);

            return adView;
        }
    }
}
