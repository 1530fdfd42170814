/*
 * Code-behind for a XAML-defined resource dictionary whose markup is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLRELIO.GalreVik.Mobile.Common.Xamlib.Theme
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SolrelioStyle : ResourceDictionary
    {
        public SolrelioStyle()
        {
            // Loads the resources declared in the paired XAML; without this call the dictionary
            // stays empty.
            InitializeComponent();
        }
    }
}
