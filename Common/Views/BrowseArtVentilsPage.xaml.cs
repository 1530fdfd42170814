/*
 * Page code-behind; construction loads its content from the paired XAML markup.
 */
using Xamarin.Forms;

namespace SOLRELIO.GalreVik.Mobile.Common.Views
{
    public partial class BrowseArtVentilsPage : ContentPage
    {
        public BrowseArtVentilsPage()
        {
            InitializeComponent();
        }
    }
}
