/*
 * Code-behind for a XAML resource dictionary that is compiled at build time and loaded by the
 * constructor.
 */
namespace GarmeLio
{
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class Style : global::Xamarin.Forms.ResourceDictionary {
        
        public Style() {
            InitializeComponent();
        }
    }
}
