/*
 * Backs a Xamarin.Forms page whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarmeLio.Views {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class HomePage : ContentPage {
		public  HomePage() {
			// Builds the controls declared in the page's XAML.
			InitializeComponent();
		}
	}
}
