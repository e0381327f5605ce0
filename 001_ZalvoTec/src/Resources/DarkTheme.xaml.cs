/*
 * Code-behind for a resource dictionary; the constructor loads its XAML resources.
 */
using Xamarin.Forms;

namespace ZalvoTec.Resources
{
    public partial class DarkTheme : ResourceDictionary
    {
        public DarkTheme()
        {
            InitializeComponent();
        }
    }
}
