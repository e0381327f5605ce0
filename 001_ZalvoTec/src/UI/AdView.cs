using Xamarin.Forms;

namespace ZalvoTec.UI
{
    /// <summary>
    /// The banner's place; the platform renderer shows the ad of AdUnitId in it.
    /// </summary>
    public class AdView : View
    {
        public static readonly BindableProperty AdUnitIdProperty = BindableProperty.Create(
            nameof(AdUnitId), typeof(string), typeof(AdView), string.Empty);

        public string AdUnitId
        {
            get => (string) GetValue(AdUnitIdProperty);
            set => SetValue(AdUnitIdProperty, value);
        }
    }
}
