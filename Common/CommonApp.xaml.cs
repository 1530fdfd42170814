/*
 * Code-behind for a XAML-compiled resource dictionary. The constructor loads its resources through
 * InitializeComponent.
 */
using SOLRELIO.GalreVik.Mobile.Common.Formatters;
using SOLRELIO.GalreVik.Mobile.Common.Xamlib.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLRELIO.GalreVik.Mobile.Common
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommonApp : ResourceDictionary
    {
        public CommonApp() {
            this.InitializeComponent();
        }
    }
}
