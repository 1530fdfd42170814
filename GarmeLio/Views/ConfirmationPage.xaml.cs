/*
 * Xamarin.Forms page whose constructor only builds its XAML-defined layout.
 */
namespace GarmeLio.Views {
    
    
    public partial class ConfirmationPage : global::Xamarin.Forms.ContentPage {
        
        public ConfirmationPage() {
            // Named XAML elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
