/*
 * Page code-behind that only loads its layout from the paired XAML when constructed.
 */
using Xamarin.Forms;

namespace SOLRELIO.GalreVik.Mobile.Common.Views
{
    public partial class CreateArticlePage : ContentPage
    {
        public CreateArticlePage()
        {
            InitializeComponent();
        }
    }
}
