/*
 * Code-behind for a Xamarin.Forms page whose constructor only loads its XAML-defined layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarmeLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangeArticleStockPage : ContentPage
    {
        public ChangeArticleStockPage()
        {
            // Creates the XAML-declared controls, which can't be used before this runs.
            InitializeComponent();
        }
    }
}
