/*
 * Page code-behind whose constructor builds the page from its paired XAML markup.
 */
using Xamarin.Forms;

namespace SOLRELIO.GalreVik.Mobile.Common.Views
{
    public partial class BrowseArticlesPage : ContentPage
    {
        public BrowseArticlesPage()
        {
            InitializeComponent();
        }
    }
}
