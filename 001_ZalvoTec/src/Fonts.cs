/*
 * Reads the per-platform Coiny font value from application resources on each access.
 */
using Xamarin.Forms;

namespace ZalvoTec
{
    public static class Fonts
    {
        public static string Coiny => (OnPlatform<string>) Application.Current.Resources["CoinyRegular"];
    }
}
