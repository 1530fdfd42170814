using SOLRELIO.GalreVik.Mobile.Common.Mvvm.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLRELIO.GalreVik.Mobile.Common.Views
{
    /// <summary>
    /// App settings page
    /// </summary>
    public partial class AppSettingsPage : ContentPage
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public AppSettingsPage()
        {
            // Builds the controls declared in this page's XAML.
            InitializeComponent();
        }
    }
}
