/*
 * Code-behind for a reusable content view whose layout comes from paired XAML compiled at build
 * time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLRELIO.GalreVik.Mobile.Common.Views
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class ArticleSearchEntryPart : ContentView
    {
        public ArticleSearchEntryPart ()
        {
            InitializeComponent ();
        }
    }
}
