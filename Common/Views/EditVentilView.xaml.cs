/*
 * Code-behind that only loads the view's XAML-defined layout.
 */
using Xamarin.Forms;

namespace SOLRELIO.GalreVik.Mobile.Common.Views
{
    public partial class EditVentilView : ContentView
    {
        public EditVentilView()
        {
            InitializeComponent();
        }
    }
}
