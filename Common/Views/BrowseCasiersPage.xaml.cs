/*
 * Page code-behind; InitializeComponent creates the controls declared in its paired XAML.
 */
using Xamarin.Forms;

namespace SOLRELIO.GalreVik.Mobile.Common.Views
{
    public partial class BrowseCasiersPage : ContentPage
    {
        public BrowseCasiersPage()
        {
            InitializeComponent();
        }
    }
}
