/*
 * Code-behind for a Xamarin.Forms page that only builds its XAML-declared layout.
 */
using Xamarin.Forms;

namespace GarmeLio.Views
{
    public partial class ArticlePage : ContentPage
    {
        public ArticlePage()
        {
            InitializeComponent();
        }
    }
}
