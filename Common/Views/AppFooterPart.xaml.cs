/*
 * Code-behind for a reusable footer view whose layout is defined in compiled XAML.
 */
using SOLRELIO.GalreVik.Mobile.Common.Mvvm.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLRELIO.GalreVik.Mobile.Common.Views
{
    /// <summary>
    /// App footer part
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppFooterPart : ContentView
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public AppFooterPart()
        {
            // Builds the XAML-declared child elements; without this call the footer renders empty.
            InitializeComponent();
        }
    }
}
