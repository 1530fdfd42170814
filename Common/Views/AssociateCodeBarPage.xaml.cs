/*
 * Page code-behind; InitializeComponent builds its content from the paired XAML.
 */
using Xamarin.Forms;

namespace SOLRELIO.GalreVik.Mobile.Common.Views
{
	public partial class AssociateCodeBarPage : ContentPage
	{
		public AssociateCodeBarPage()
		{
			InitializeComponent();
		}
	}
}
