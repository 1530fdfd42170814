/*
 * Code-behind for a Xamarin.Forms page whose layout comes from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarmeLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StartPage : ContentPage
    {
		#region Public-Constructors

		public StartPage()
        {
            // Builds the controls declared in XAML; named elements can only be used after this
            // call.
            InitializeComponent();
        }

        #endregion -Public-Constructors
    }
}
