/*
 * Reusable content view whose XAML is compiled at build time and loaded on construction.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLRELIO.GalreVik.Mobile.Common.Views
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class CasierCbEntryPart : ContentView
    {
        public CasierCbEntryPart ()
        {
            InitializeComponent ();
        }
    }
}
